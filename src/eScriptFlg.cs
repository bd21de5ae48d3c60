/// <summary>
/// Names for bits of ScriptEngine's flags (SetFlg / ChkFlg); the bits are Define.COMIC_SCRIPT_FLG_*.
/// </summary>
public enum eScriptFlg : ulong
{
    eCameraMode = Define.COMIC_SCRIPT_FLG_D2_SC_CAM,    // 8192: set by the script camera commands (272, 282, 315, 472)
}
