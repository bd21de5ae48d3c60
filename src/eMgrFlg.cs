/// <summary>
/// Names cGameMgr gives to bits of its manager flags (SetMgrFlg / FlgChk); the bits are Define.MGR_FLG_*.
/// </summary>
public enum eMgrFlg : ulong
{
    eUI_Abs = Define.MGR_FLG_TRAIN_IN,              // script 439 sets it when it shows or hides the train UI
    eStationPri = Define.MGR_FLG_STATION_NAME_PRI,
    eStop3D = Define.MGR_FLG_STOP_3D_SCENE,
}
