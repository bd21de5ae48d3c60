/*
 * Holds one comic scene's commands, sprite and sound lists and panels, reads the keyboard and two
 * pads to drive trains, keeps battle trains and loaded objects, and defines the game-wide
 * constants and flag bits. Controll.Create fills the pad arrays that UpdateAxis writes each frame.
 * ControllUpdate reads mPadAxis as the last UpdateAxis call left it, turns held keys into calls on
 * the matching train, and, once the race has started, advances the CPU root that SetCPU created.
 * The flag constants are single bits in ulong words, so several can be combined in one word.
 * Define.Flg packs four bytes into such a word and unpacks them again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// CreateCmd then SetScriptCmd build the command array, and UpdateScript drives the Koma panels.
/// IsLoad is only a field here, and nothing in this class sets it.
/// </summary>
public class ComicScript
{
    public int ScriptNo;
    public int ImgCnt;
    public int SECnt;
    public int BGMCnt;
    public List<string> SpriteFileList = new List<string>();
    public List<Sprite> SpriteList = new List<Sprite>();
    public ScriptCmdData[] ScriptCmdList;
    public List<string> SEFileList = new List<string>();
    public List<AudioClip> SEList = new List<AudioClip>();
    public List<string> BGMFileList = new List<string>();
    public List<ScriptBGM> BGMList = new List<ScriptBGM>();
    public int KomaCnt;
    public List<Koma> KomaList = new List<Koma>();
    public bool IsLoad;

    //----------------------------------------------------------------------
    // 更新
    //----------------------------------------------------------------------
    public void UpdateScript( float t )
    {
        // A panel whose GameObject is inactive, either itself or through a parent, is skipped, so
        // hiding a panel also freezes it. Every active panel gets the same t.
        for( int i=0; i<KomaList.Count; i++ )
        {
            if( KomaList[i].gameObject.activeInHierarchy == true )
            {
                KomaList[i].KomaUpdate(t);
            }
        }
    }

    //----------------------------------------------------------------------
    // 削除
    //----------------------------------------------------------------------
    public void Remove()
    {
        // Only the sprite name list and the sprite list are cleared, and the loop drops each
        // sprite reference before the list is emptied. The sound, BGM, command and panel data stay
        // as they are.
        SpriteFileList.Clear();
        for( int i=0; i<SpriteList.Count; i++ )
            SpriteList[i] = null;
        SpriteList.Clear();
    }

    //----------------------------------------------------------------------
    // 作る
    //----------------------------------------------------------------------
    public void CreateCmd(int cnt)
    {
        // Every slot starts null, and SetScriptCmd then fills it by index. Calling this again
        // discards all earlier commands.
        ScriptCmdList = new ScriptCmdData[cnt];
    }

    /// <summary>
    /// The arrays passed in are stored as references, not copies, so a caller that later changes
    /// them also changes the stored command.
    /// </summary>
    public void SetScriptCmd( int index, short cmd, byte cmd_cnt, float[] cmd_param, string[] p_str )
    {
        // An index past the end is logged and the command is dropped. A negative index reaches the
        // array access and throws IndexOutOfRangeException.
        if(index >= ScriptCmdList.Length)
        {
            Debug.LogError("SetScriptCmd!!");
            return;
        }

        // A slot that is already filled is only logged, and the code goes on to replace the
        // earlier command.
        if(ScriptCmdList[index] != null)
        {
            Debug.LogError("NotNull!!");
        }

        ScriptCmdList[index] = new ScriptCmdData();

        ScriptCmdList[index].cmd = cmd;
        ScriptCmdList[index].cmd_param = cmd_param;
        ScriptCmdList[index].pStr = p_str;
    }
}



//----------------------------------------------------------------------
// BGMクラス
//----------------------------------------------------------------------
public class ScriptBGM
{
    public bool IsLoop;
    public BGM BGMData;

    /// <summary>
    /// BGMData is null until this runs. Each call makes a new BGM with its own SoundTable and drops
    /// any earlier one.
    /// </summary>
    public void Create()
    {
        BGMData = new BGM();
        BGMData.sound_table = new SoundTable();
    }
}

//----------------------------------------------------------------------
// クラス
//----------------------------------------------------------------------
public class ScriptCmdData
{
    /// <summary>
    /// cmd selects the command, and cmd_param and pStr carry its numbers and strings exactly as
    /// they were given to SetScriptCmd.
    /// </summary>
    public short cmd;
    public float[] cmd_param;
    public string[] pStr;
}

//----------------------------------------------------------------------
// クラス
//----------------------------------------------------------------------
public class PadBtn
{
    public UInt64 Put;
    public UInt64 Cnt;
    public UInt64 Pull;
    public KeyCode Speed;
    public KeyCode Breake;            // ブレーキ
    public KeyCode E_Breake;          // エマーブレーキ
    public KeyCode L_Drift;
    public KeyCode R_Drift;
}
//----------------------------------------------------------------------
// コントローラの軸
//----------------------------------------------------------------------
public class PadAxis
{
    /// <summary>
    /// Digital, Left and Right each hold an x/y pair from one pad. GetTrigger puts the left trigger
    /// in Trigger.x and the right trigger in Trigger.y. For pad 1, held arrow keys override
    /// Digital.y.
    /// </summary>
    public Vector2 Digital;
    public Vector2 Left;
    public Vector2 Right;
    public Vector2 Trigger;
}
//----------------------------------------------------------------------
// 入力処理
//----------------------------------------------------------------------
public class Controll : ClassBase
{
    public int KeyBordX;
    public int KeyBordY;
    public int KeyBord_Enter;
    public int KeyBord_Escape;
    public Vector2 Debug_Digital;        // Digital
    public Vector2 Debug_Left;           // Left
    public Vector2 Debug_Right;          // Right
    public Vector2 Debug_Trigger;        // Trigger

    /// <summary>
    /// Each array holds PAD_MAX (2) null slots until Create fills them, and index 0 is pad 1.
    /// </summary>
    public PadBtn[] mPadBtn = new PadBtn[Define.PAD_MAX];
    public PadAxis[] mPadAxis = new PadAxis[Define.PAD_MAX];
    public CPURoot mCPURoot;       // ＣＰＵコート

    public Controll()
    {
    }

    /// <summary>
    /// This must run before UpdateAxis or ControllUpdate, because both read entries of mPadAxis
    /// directly.
    /// </summary>
    public void Create(cGameMgr mgr)
    {
        SetGameMgr(mgr);

        for( int i=0; i<Define.PAD_MAX; i++ )
        {
            mPadBtn[i] = new PadBtn();
            mPadAxis[i] = new PadAxis();
        }
    }

    public void SetCPU()
    {
        // The CPURoot prefab is created under this object only on the first call, and later calls
        // reuse it and initialize it again.
        if( mCPURoot == null )
        {
            GameObject go = Mgr.CreateObject("Prefab/CPURoot", this.transform);
            mCPURoot = go.GetComponent<CPURoot>();
        }

        if( mCPURoot != null )
        {
            // Train 0 becomes the player and train 1 the CPU opponent. Train 1's control mode is
            // switched to CPU before Init runs, so Init sees both trains in place.
            mCPURoot.PlayerTrain = Mgr.GetTrainOrg(0);
            mCPURoot.mCPUTrain = Mgr.GetTrainOrg(1);

            if( mCPURoot.mCPUTrain != null )
            {
                mCPURoot.mCPUTrain.mBtlTrain.m_Controll = BtlTrain.eControll.eCONT_CPU;
            }

            mCPURoot.Init();
        }
    }


    // コントローラーの動き
    public void ControllUpdate(float update_frame)
    {
        // Before the race starts, the only input handled is the camera change, and only while a
        // train is shown. The early return also keeps the CPU from updating. F1–F5 map to modes
        // 0–4, so F3 gives 2.
        if( !Mgr.FlgChk( Define.MGR_FLG_RACE_START ) )
        {
            if( Mgr.FlgChk( Define.MGR_FLG_TRAIN_IN ) )
            {
                for( int i=0; i<Mgr.HumanCnt; i++ )
                {
                    if( i == 0 ) // p1
                    {
                        for( int k=(int)KeyCode.F1; k<=(int)KeyCode.F5; k++ )
                        {
                            if( Input.GetKeyDown((KeyCode)k) )
                            {
                                Mgr.mTrainOrg[i].CamModeChange(k - (int)KeyCode.F1);
                                break;
                            }
                        }
                    }
                }
            }

            return;
        }

        // After the start, each human player i drives mTrainOrg[i] with the key binding
        // mKeyData[i]. The loop stops early if there are fewer trains than HumanCnt.
        for( int i=0; i<Mgr.HumanCnt; i++ )
        {
            if( Mgr.mTrainOrg == null || Mgr.mTrainOrg.Length <= i )
                break;

            // GetKeyDown is true only on the frame the key goes down, so this suspension change
            // runs once per press. The held-brake branch below runs every frame instead.
            if( Input.GetKeyDown(Mgr.mKeyData[i].Breake) )
            {
                // サスペンションの高さ変更
                Mgr.mTrainOrg[i].SetFrontSuspention();
                Mgr.mTrainOrg[i].BTrack_Suspention.Set(cInter.eInter.eSub, 0.0f, 0.3f);
            }

            // ブレーキリリース
            if( Input.GetKey(Mgr.mKeyData[i].Breake) == false &&
                Input.GetKeyUp(Mgr.mKeyData[i].Breake) )
            {
                // If both brake keys are released in the same frame, only the normal brake release
                // runs, because of the else.
                Mgr.mTrainOrg[i].BreakeRelease(update_frame, false);
            }
            // ブレーキリリース
            else if( Input.GetKey(Mgr.mKeyData[i].EBreake) == false &&
                    Input.GetKeyUp(Mgr.mKeyData[i].EBreake) )
            {
                Mgr.mTrainOrg[i].BreakeRelease(update_frame, true);
            }

            // Only one action runs per frame, in priority order: throttle, then brake, then
            // emergency brake, and otherwise Speed for coasting. Holding throttle and brake
            // together only accelerates.
            if( Input.GetKey(Mgr.mKeyData[i].SpeedUp) == true )
            {
                Mgr.mTrainOrg[i].SpeedAdd(update_frame);
            }
            else if( Input.GetKey(Mgr.mKeyData[i].Breake) == true )
            {
                Mgr.mTrainOrg[i].Breake(update_frame, 0.0f);
            }
            else if( Input.GetKey(Mgr.mKeyData[i].EBreake) == true )
            {
                Mgr.mTrainOrg[i].BreakeSP(update_frame);
            }
            else
            {
                Mgr.mTrainOrg[i].Speed(update_frame);
            }

            // This is the same F1–F5 camera change as before the start, for player 1 only.
            if( i == 0 ) // p1
            {
                for( int k=(int)KeyCode.F1; k<=(int)KeyCode.F5; k++ )
                {
                    if( Input.GetKeyDown((KeyCode)k) )
                    {
                        Mgr.mTrainOrg[i].CamModeChange(k - (int)KeyCode.F1);
                        break;
                    }
                }
            }

            // The right drift wins when both drift keys are held. The continue skips the rail
            // check when the D-pad x already points the same way (x > 0 for right, x < 0 for
            // left). The check is the loop's last step, so nothing else is skipped. Digital.y is
            // passed through, so for player 1 the arrow keys reach it through UpdateAxis.
            if( Input.GetKey(Mgr.mKeyData[i].RDrift) == true )
            {
                if( mPadAxis[i].Digital.x > 0.0f )
                    continue;

                Mgr.mTrainOrg[i].ChkRight_Rail(0, mPadAxis[i].Digital.y, true, -1);
            }
            else if( Input.GetKey(Mgr.mKeyData[i].LDrift) == true )
            {
                if( mPadAxis[i].Digital.x < 0.0f )
                    continue;

                Mgr.mTrainOrg[i].ChkLeft_Rail(0, mPadAxis[i].Digital.y, true, -1);
            }
        }

        // The CPU runs after every human has acted, and only if SetCPU has created the root.
        if( mCPURoot != null )
        {
            mCPURoot.UpdateCPURoot(update_frame);
        }
    }
 
    //----------------------------------------------------------------------
    // キーボードチェック
    //----------------------------------------------------------------------
    public KeyCode ChkInput()
    {
        // Returns the held key with the lowest KeyCode value from 0 to 999, skipping 330–349, or
        // KeyCode.None (0) when nothing is found. Mouse button codes lie inside the scanned range,
        // so they can be returned too.
        if( Input.anyKey )
        {
            // The try wraps the whole scan, so an exception on any code is logged, ends the scan
            // and leads to a return of 0.
            try
            {
                for( int i=0; i<=999; i++ )
                {
                    if( i >= 330 && i <= 349 ) // joystick button system
                        continue;
                    if( Input.GetKey((KeyCode)i) )
                    {
                        return (KeyCode)i;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        return 0;
    }

    public void UpdateAxis()
    {
        // Pad slot i reads the Input Manager axes whose names end in i+1, so slot 0 uses the names
        // ending in _1.
        for( int i=0; i<Define.PAD_MAX; i++ )
        {
            GetAxis( i+1, mPadAxis[i] );
            GetTrigger( i+1, mPadAxis[i] );
        }

        // KeyBordX and KeyBordY come from GetKeyDown, so they are nonzero only on the frame the
        // key is pressed. Left beats right and up beats down when both are pressed together.
        if( Input.GetKeyDown(KeyCode.LeftArrow) )
            KeyBordX = -1;
        else if( Input.GetKeyDown(KeyCode.RightArrow) )
            KeyBordX = 1;
        else
            KeyBordX = 0;

        if( Input.GetKeyDown(KeyCode.UpArrow) )
            KeyBordY = 1;
        else if( Input.GetKeyDown(KeyCode.DownArrow) )
            KeyBordY = -1;
        else
            KeyBordY = 0;

        // Held arrow keys override pad 1's D-pad y after the pad has been read, with the sign
        // opposite to KeyBordY: Up gives -1.0 here but KeyBordY = 1. With neither arrow held, the
        // pad value stays. If this ran before the GetAxis loop, the pad reading would overwrite
        // it.
        if( Input.GetKey(KeyCode.UpArrow) )
        {
            mPadAxis[0].Digital.y = -1.0f;
        }
        else if( Input.GetKey(KeyCode.DownArrow) )
        {
            mPadAxis[0].Digital.y = 1.0f;
        }

        // Enter and Escape use GetKey, so unlike the arrows they stay 1 on every frame the key is
        // held.
        if( Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter) )
            KeyBord_Enter = 1;
        else
            KeyBord_Enter = 0;

        if( Input.GetKey(KeyCode.Escape) )
            KeyBord_Escape = 1;
        else
            KeyBord_Escape = 0;

        // Vector2 is a struct, so these are copies of pad 1's values as they stand at the end of
        // this update.
        Debug_Digital = mPadAxis[0].Digital;
        Debug_Left = mPadAxis[0].Left;
        Debug_Right = mPadAxis[0].Right;
        Debug_Trigger = mPadAxis[0].Trigger;
    }

	// axis
	public void GetAxis(int pad_index, PadAxis axis)
	{
		// A null slot, as before Create has run, is skipped.
		if(axis == null)
		{
			return;
		}

        // Each name is a prefix plus the 1-based pad number, so pad_index 2 gives "L_XAxis_2".
        axis.Digital = GetAxis("DPad_XAxis_" + pad_index, "DPad_YAxis_" + pad_index);
        axis.Left = GetAxis("L_XAxis_" + pad_index, "L_YAxis_" + pad_index);
        axis.Right = GetAxis("R_XAxis_" + pad_index, "R_YAxis_" + pad_index);
	}

	// Trigger
    public void GetTrigger(int pad_index, PadAxis trigger)
    {
        // The left trigger axis goes into x and the right trigger axis into y.
        trigger.Trigger = GetAxis("TriggersL_" + pad_index, "TriggersR_" + pad_index);
	}

    private Vector2 GetAxis(string x_name, string y_name)
    {
        // Input.GetAxis throws for an axis name the Input Manager does not define. The exception
        // is logged and that component stays 0. If only the y name is undefined, x keeps the value
        // it already read.
        Vector2 ret = Vector2.zero;

        try
        {
            ret.x = Input.GetAxis(x_name);
            ret.y = Input.GetAxis(y_name);
        }
        catch ( Exception e ) 
        {
            Debug.LogError(e);
        }

        return ret;
    }
}
//----------------------------------------------------------------------
//----------------------------------------------------------------------
// データ
//----------------------------------------------------------------------
public class DataMgr : ClassBase
{
    /// <summary>
    /// Battle trains are kept in the order they were added, which is the order
    /// GetBtlTrainOrg(index) uses.
    /// </summary>
    List<TrainOrg> BtlTrainOrg = new List<TrainOrg>();
    /// <summary>
    /// Loaded objects are found by GameObject name with a linear search, and AddData keeps the
    /// names unique.
    /// </summary>
    List<GameObject> LoadData = new List<GameObject>();

    public DataMgr()
    {
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but the list is cleared at once, so the
    /// getters return nothing from here on.
    /// </summary>
    public void ClearBtlTrainOrg()
    {
        for( int i=0; i<BtlTrainOrg.Count; i++ )
        {
            GameObject.Destroy(BtlTrainOrg[i].gameObject);
        }
        BtlTrainOrg.Clear();
    }

    public void AddBtlTrainOrg(TrainOrg t)
    {
        BtlTrainOrg.Add(t);
    }

    public TrainOrg GetBtlTrainOrg(int index)
    {
        // An index outside 0..Count-1 throws ArgumentOutOfRangeException.
        return BtlTrainOrg[index];
    }

    public TrainOrg SearchBtlTrainOrg(Define.eOrg org)
    {
        // Returns the first train whose formation matches org, or null, so a later train with the
        // same formation is never found.
        for( int i=0; i<BtlTrainOrg.Count; i++ )
        {
            if( BtlTrainOrg[i].mBtlTrain.OrgInfo.Org == org )
            {
                return BtlTrainOrg[i];
            }
        }

        return null;
    }

    public TrainOrg[] GetBtlTrainOrg()
    {
        // Each call makes a new array, so callers can change it without touching the list, but the
        // TrainOrg objects in it are shared.
        return BtlTrainOrg.ToArray();
    }

    public GameObject GetLoadData(string data_name)
    {
        for( int i=0; i<LoadData.Count; i++ )
        {
            if( LoadData[i].name == data_name )
            {
                return LoadData[i];
            }
        }

        return null;
    }

    /// <summary>
    /// This runs the same search as GetLoadData and returns true exactly when that would return
    /// non-null.
    /// </summary>
    public bool IsLoad(string data_name)
    {
        for( int i=0; i<LoadData.Count; i++ )
        {
            if( LoadData[i].name == data_name )
            {
                return true;
            }
        }

        return false;
    }

    public void AddData(GameObject p)
    {
        // A null object, or one whose name is already present, is logged and not added, so the
        // first object with a given name wins.
        if( p == null )
        {
            Debug.LogError("AddData Null!!");
            return;
        }

        for( int i=0; i<LoadData.Count; i++ )
        {
            if( LoadData[i].name == p.name )
            {
                Debug.LogError("AddData Err!!");
                return;
            }
        }

        // Setting transform.parent keeps the object's world position while moving it under this
        // manager.
        p.transform.parent = this.transform;

        // シェーダーを付け直す
        Renderer[] rndr = p.GetComponentsInChildren<Renderer>();
        if ( rndr != null )
        {
            for ( int i = 0; i < rndr.Length; i++ )
            {
                // Reading materials gives the renderer its own material copies, so the shader swap
                // affects only this object. Each shader is looked up again by its own name through
                // Shader.Find, which binds it to the loaded shader of that name.
                Material[] m_array = rndr[i].materials;
                for ( int m=0; m<m_array.Length; m++ )
                {
                    m_array[m].shader = Shader.Find(m_array[m].shader.name);
                }
            }
        }

        LoadData.Add(p);
    }
}
//----------------------------------------------------------------------
// デコフォントマネージャ
//----------------------------------------------------------------------
public class DecoFontMgr : MonoBehaviour
{
    public List<UI2DSprite> DecoFontList = new List<UI2DSprite>();

    public void Clear()
    {
    }

    public void AddDeco(int deco, int ver_index)
    {
    }

    public void ApplyOffset(BetterList<Vector3> verts)
    {
    }
}
//----------------------------------------------------------------------
// 定義
//----------------------------------------------------------------------
public class Define
{
    public const string DL_URL = "http://downloads.example/d5/";   // ダウンロードアドレス
    public const string FILELISTNAME = "file_list";
    public const string APP_VER = "0.99";       // Downloadするファイル用のバージョン番号

    public const string BundleExp = ".den";

    // フレームレート
    public const float FRAME_RATE = 60.0f;

    /// <summary>
    /// These are instance fields, unlike the constants, so they exist only on a Define object.
    /// NameToLayer returns -1 for a layer name that is not defined.
    /// </summary>
    public int RAILEVENT_LAYER = LayerMask.NameToLayer("Ignore Raycast");
    public int FADE_LAYER = LayerMask.NameToLayer("TransparentFX");  // フェード用NGUILayer

    // 画面の大きさ
    public const float ScreenX = 1920.0f;
    public const float ScreenY = 1080.0f;
    /// <summary>
    /// The half sizes equal ScreenX/2 and ScreenY/2, that is 960 and 540.
    /// </summary>
    public const float ScreenX_Half = 960.0f;
    public const float ScreenY_Half = 540.0f;

    public const float MsgWnd_MenuPos_X = 0.0f;
    public const float MsgWnd_MenuPos_Y = -440.0f;
    public const float MsgWnd_BtlPos_X = -350.0f;       // メッセージがぶつかりそうな時の位置
    public const float MsgWnd_BtlPos_Y = -440.0f;
    public const float MSGWnd_BtlOffset_X = -590.0f;
    public const float MSGWnd_BtlOffset_Y = 75.0f;

    /// <summary>
    /// Every Shader_ value is static and starts at -1.
    /// </summary>
    public static int Shader_Per = -1;
    public static int Shader_MainTex = -1;
    public static int Shader_MaskTex = -1;
    public static int Shader_Color = -1;
    public static int Shader_AlphaColor = -1;
    public static int Shader_EmissionColor = -1;
    public static int Shader_EmissionMap = -1;
    public static int Shader_RenderTex = -1;
    public static int Shader_TexPos = -1;
    public static int Shader_TintColor = -1;
    public static int Shader_Cutoff = -1;
    public static int Shader_Glossiness = -1;
    public static int Shader_BumpMap = -1;
    public static int Shader_BumpScale = -1;
    public static int Shader_Cull = -1;
    public static int Shader_SrcBlend = -1;
    public static int Shader_DstBlend = -1;
    public static int Shader_ZWrite = -1;

    public const float SPEARK_TIME = 30.0f;       // 火花の出る時間
    public const float SPAERK_PARAM = 8.0f;

    public const float MAX_BANK = 10.0f;
    public const float MIN_BANK = -10.0f;

    public const float FIT_FIRE_FRAME = 0.5f;    // 火花が上がるフレーム数
    public const float CPU_WAIT_FRAME = 0.1f;    // 待機フレーム数
    public const float ClashTime = 0.5f;

    /// <summary>
    /// The values run from 0 to 16 in the order listed, so inserting an entry shifts the numbers of
    /// all entries after it.
    /// </summary>
    public enum eCPU
    {
        eCPU_NORM,          // ノーマル
        eCPU_TOP,           // トップ
        eCPU_W,             // Ｗ
        eCPU_BTM,           // ボトム
        eCPU_RYOSUKE_BTM,   // 涼介ボトム
        eCPU_RYOSUKE_TOP,   // 涼介トップ
        eCPU_PLAYER,        // プレイヤー
        eCPU_LENGTH_TOP,    // 距離偏差差トップ
        eCPU_LENGTH_BTM,    // 距離偏差差ボトム
        eCPU_BREAKE,        // ブレーキ
        eCPU_TOP_AND_SPEED, // トップ＆速度偏差利用
        eCPU_BTM_AND_SPEED, // ボトム＆速度偏差利用
        eCPU_LENGTH_TOP_SPEED,    // 距離偏差差トップ
        eCPU_LENGTH_BTM_SPEED,    // 距離偏差差ボトム
        eCPU_PLAYER_LINE,   // プレイヤー進路追従
        eCPU_MY_LINE,       // 自分進路追従
        eCPU_BTM_AND_ATK,   // ボトム＆近いほうにアタック
    }
    public static ulong Flg(byte flg1, byte flg2, byte flg3, byte flg4)
    {
        // Packs four bytes little-endian into the low 32 bits, e.g. Flg(1,2,3,4) gives 0x04030201.
        // The int is read as unsigned first, so a flg4 of 0x80 and above sets no bit past 31.
        return (ulong)(uint)( flg1 | flg2<<8 | flg3<<16 | flg4<<24 );
    }
    /// <summary>
    /// This is the inverse of the packing overload: 0x04030201 gives flg1=1, flg2=2, flg3=3 and
    /// flg4=4. Bits above 31 are dropped.
    /// </summary>
    public static void Flg(ulong flg, ref byte flg1, ref byte flg2, ref byte flg3, ref byte flg4)
    {
        flg4 = (byte)( (flg>>24) & 0xff );
        flg3 = (byte)( (flg>>16) & 0xff );
        flg2 = (byte)( (flg>>8) & 0xff );
        flg1 = (byte)( (flg) & 0xff );
    }

    // 編成選択
    public enum eKoukoku
    {
        e2x1 = 0,   // 2x1
        e1x2,       // 1x2
        e1x1,       // 1x1
    }

    public enum eTrainBtlPos
    {
        eTP_TOP,    // char位置トップ
        eTP_Btm,    // char位置ボトム
        eTP_Near,   // char位置近い方
        eTP_Err,    // Err
    }

    /// <summary>
    /// SelectMax is 32, the count of the entries before it.
    /// </summary>
    public enum eOrg
    {
        H2000,
        X200,
        H4050,
        H7011,
        E233,
        H8200,
        TQ5050,
        TQ5000,
        TQ300,
        TQ8500,
        Pano,
        Mu2000,
        T50000,
        T200,
        DRC,
        H2800,
        H9000,
        KQ21XX,
        JR2000,
        Rapit,
        K8000,
        Arban21000R,
        H8008,
        KQ2199,
        H2300,
        JR223,
        K800,
        H7001,
        K80,
        Yuri,
        AE86,
        Deki,
        SelectMax,      // プレイヤー選択式の車輌はこの上から
    }

    /// <summary>
    /// The five positions have values 0 to 4, the same range that F1–F5 give in ControllUpdate,
    /// though that code passes a plain int.
    /// </summary>
    public enum eCamPos
    {
        eTop,
        eUp,
        eFront,
        eDriver,
        eFree,
    }

    /// <summary>
    /// This sets the size of mPadBtn and mPadAxis in Controll and the number of pads UpdateAxis
    /// loops over.
    /// </summary>
    public const int PAD_MAX = 2;
    public const int HURIKO_RAILCHK_CNT = 8;    // ふりこ
	public const int MAX_TF = 2;
    public const int MAX_TRAIN_SPEED_SCRIPT = 7;
    public const int MAX_BUFF_POS = 2;

    public const float ONETRACK_HIGHT = 0.05f;
    public const float ONETRACK_X = 4.16f;
    public const float ONETRACK_X_NALLOW = 3.55f;

    public const ulong PAD_NON                   = 0;
    /// <summary>
    /// PAD_1 and PAD_2 are bits 4 and 5, and the CPU pads are bits 20 and 21.
    /// </summary>
    public const ulong PAD_1                     = (1<<4);
    public const ulong PAD_2                     = (1<<5);
    public const ulong PAD_CPU_1                 = (1<<20);
    public const ulong PAD_CPU_2                 = (1<<21);

    /// <summary>
    /// ControllUpdate tests these through Mgr.FlgChk: RACE_START switches on driving, and TRAIN_IN
    /// allows camera changes before the start.
    /// </summary>
    public const ulong MGR_FLG_NONE              = 0;
    public const ulong MGR_FLG_RAIN              = (1<<0);        // 雨中
    public const ulong MGR_FLG_RACE_START        = (1<<1);        // 最初から
    public const ulong MGR_FLG_CPU_DRIFT_CHK     = (1<<2);        // ＣＰＵドリフトチェック用
    public const ulong MGR_FLG_ENDING            = (1<<8);        // エンディング

    public const ulong MGR_FLG_STOP_3D_SCENE     = (1<<11);       // 3D背景停止

    public const ulong MGR_FLG_STATION_NAME_PRI  = (1<<14);       // 駅名表示(UnityRoomOnly)

    public const ulong MGR_FLG_TRAIN_IN          = (1<<15);       // 車輌表示中
    public const ulong MGR_FLG_PAUSE             = (1<<16);       // ポーズ中 (read by TrainOrg.InitPos)

    /// <summary>
    /// Each constant is one bit made by an int shift and then widened to ulong. None uses a bit
    /// above 30, so none is negative before widening. A shift of 1&lt;&lt;31 would be int.MinValue
    /// and would widen with its high 32 bits set.
    /// </summary>
    public const ulong TRAIN_PARAM_NONE         = 0;                    // パラメータなし
    public const ulong TRAIN_PARAM_BREAKE       = (1<<1);               // ブレーキ
    public const ulong TRAIN_PARAM_SP_BREAKE    = (1<<2);               // 特急ブレーキ
    public const ulong TRAIN_PARAM_BREAKE_RELEASE = (1<<3);             // ブレーキリリース
    public const ulong TRAIN_PARAM_CLASH        = (1<<4);               // 激突
    public const ulong TRAIN_PARAM_TOP_OUTRUN   = (1<<5);               // raillerpキープトップ
    public const ulong TRAIN_PARAM_OTHER_OUTRUN = (1<<6);
    public const ulong TRAIN_PARAM_OUT          = (1<<8);               // レールアウト
    public const ulong TRAIN_PARAM_BRIDGE_TOP   = (1<<10);              // 橋向け
    public const ulong TRAIN_PARAM_SC_FIRE      = (1<<13);              // スペシャルコンディションドリフト
    public const ulong TRAIN_PARAM_SLEEP        = (1<<14);              // 速度なし
    public const ulong TRAIN_PARAM_SC_KUTEN     = (1<<15);              // スペシャルコンディション空転
    public const ulong TRAIN_PARAM_SC_STOP      = (1<<16);              // スペシャルコンディション一時停止
    public const ulong TRAIN_PARAM_SC_GO        = (1<<17);              // スペシャルコンディション一時停止終了
    public const ulong TRAIN_PARAM_L_HAKO       = (1<<18);              // 左飛び出し
    public const ulong TRAIN_PARAM_R_HAKO       = (1<<19);              // 右飛び出し
    public const ulong TRAIN_PARAM_DRIFT2       = (1<<20);              // ドリフトやーん
    public const ulong TRAIN_PARAM_ONE_DRIFT_FALSE = (1<<21);           // ドリフトやーんの終わり方が違う
    public const ulong TRAIN_PARAM_BACK         = (1<<22);              // バックしてよ
    public const ulong TRAIN_PARAM_ALL_FIT      = (1<<23);
    public const ulong TRAIN_PARAM_ENGINE       = (1<<24);              // エンジン
    public const ulong TRAIN_PARAM_TARBIN       = (1<<25);              // タービン
    public const ulong TRAIN_PARAM_TRUE_OUT     = (1<<26);              // レールアウト
    public const ulong TRAIN_PARAM_RETURN       = (1<<27);              // リターン
    public const ulong TRAIN_PARAM_BRINDATK     = (1<<28);              // ブラインドアタック
    public const ulong TRAIN_PARAM_SOFT_ATK     = (1<<29);              // 軟誘導
    public const ulong TRAIN_PARAM_FRONT_STOP   = (1<<30);              // もう進まんないよ

    public const ulong RAIL_FLG_NONE            = 0;

    /// <summary>
    /// These are consecutive indices from 0 to 31, not masks like the ulong constants. eRF_MAX = 32
    /// equals their count, so there is one index for each bit of a 32-bit word.
    /// </summary>
    public enum eRailFlg
    {
        RAIL_FLG_NO_DRIFT,          // レールから車輌を降ろそうとしたとき、乗ってるけど、ドリフトしませんフラグ
        pRAIL_FLG_BRIDGE,           // 橋設定
        RAIL_FLG_LAST00,            // 最終レールフラグ０
        RAIL_FLG_LAST01,            // 最終レールフラグ１
        RAIL_FLG_LAST_POS,          // 最終設定
        RAIL_FLG_TURN,              // ターン
        RAIL_FLG_DRIFT_FLY,         // ドリフトによる横飛びトリガ
        RAIL_FLG_HUMIKIRI,          // 踏み切り
        RAIL_FLG_1W_DRIFT_L,        // 機関車が一輪でふりこドリフト（左）
        RAIL_FLG_1W_DRIFT_R,        // 機関車が一輪でふりこドリフト（右）
        RAIL_FLG_1W_RET_DRIFT,      // 機関車が一輪でふりこドリフト（おかえり）
        RAIL_FLG_HUKURO_ONLY,       // 袋レール専用
        rail_flg_12,      // RailOut_ChkにかんればR_chkを行う。
        rail_flg_13,      // 上記フラグが立ってるときにR_chkを行う。
        RAIL_FLG_OTHER_RAIL,        // 違うルート
        RAIL_FLG_CLASH_CAM,         // 衝突時のカメラ
        RAIL_FLG_L_RG,              // 左ルール
        RAIL_FLG_R_RG,              // 右ルール
        RAIL_FLG_DOSAN_R,           // ピットロードからの左進入
        RAIL_FLG_DOSAN_L,           // ピットロードからの右進入
        RAIL_FLG_NO_DRAW,           // 描画しない
        RAIL_FLG_ONEWHEEL_L,        // 一輪走行時の左側（デフォルトは左側）
        RAIL_FLG_ONEWHEEL_R,        // 一輪走行時右側
        RAIL_FLG_ONEWHEEL_FLY,      // 踏切でのジャンプ台としても使用できるよ
        RAIL_FLG_L_DRIFT,           // 左ドリフトフラグオン
        RAIL_FLG_R_DRIFT,           // 右ドリフトフラグオン
        RAIL_FLG_RET_DRIFT,         // 帰るほうのドリフトフラグオン
        rail_flg_27,      // 実際に一回曲がったときついたフラグ
        RAIL_FLG_R_RUN,             // 右走行専用
        RAIL_FLG_L_RUN,             // 左走行専用
        RAIL_FLG_CHANGEPOS,         // 方向転換専用ルート
        RAIL_FLG_DISABLE,           // 回転無効
        eRF_MAX = 32,
    }

    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    //--------------------------------------------------------------------------
    public const ulong COMIC_SCRIPT_FLG_NONE                 = 0x00000000; // 再生
    public const ulong COMIC_SCRIPT_FLG_START                = (1<<0); // 再生開始
    public const ulong COMIC_SCRIPT_FLG_END                  = (1<<1); // 再生終了
    public const ulong COMIC_SCRIPT_FLG_CAM_CTRL             = (1<<3); // カメラ操作可
    public const ulong COMIC_SCRIPT_FLG_SKIP_OK              = (1<<4); // 漫画シーンのスキップに対するフラグ
    /// <summary>
    /// The seven speed-script bits match MAX_TRAIN_SPEED_SCRIPT = 7, but they sit at bits 5, 7, 9,
    /// 15, 17, 18 and 19, so a script number cannot be turned into its bit by arithmetic.
    /// </summary>
    public const ulong COMIC_TRAIN_SPEED_SCRIPT_1            = (1<<5); // 速度変更する
    public const ulong COMIC_TRAIN_FIRE                      = (1<<6); // 花火
    public const ulong COMIC_TRAIN_SPEED_SCRIPT_2            = (1<<7); // 速度変更する
    public const ulong COMIC_TRAIN_FIRE_2                    = (1<<8); // 花火
    public const ulong COMIC_TRAIN_SPEED_SCRIPT_3            = (1<<9); // 速度変更する
    public const ulong COMIC_SCRIPT_FLG_NO_RELEASE           = (1<<10);// 開放フラグ立てない
    public const ulong COMIC_SCRIPT_FLG_TITLE_MODE           = (1<<11);// 停止を解除しない
    public const ulong COMIC_SCRIPT_FLG_SET_RELEASE          = (1<<12);// 強制的に開放図立てる
    public const ulong COMIC_SCRIPT_FLG_D2_SC_CAM            = (1<<13);// D2用SCカメラON
    public const ulong COMIC_SCRIPT_FLG_SKIP_ALL             = (1<<14);
    public const ulong COMIC_TRAIN_SPEED_SCRIPT_4            = (1<<15);// 速度変更する
    public const ulong COMIC_QUICK_SAVE_FLG                  = (1<<16);// SaveFlg
    public const ulong COMIC_TRAIN_SPEED_SCRIPT_5            = (1<<17);// 速度変更する
    public const ulong COMIC_TRAIN_SPEED_SCRIPT_6            = (1<<18);// 速度変更する
    public const ulong COMIC_TRAIN_SPEED_SCRIPT_7            = (1<<19);// 速度変更する
    public const ulong COMIC_SCRIPT_FLG_OFFSET               = (1<<20);// オフセット場所でドリフトをするよ

    public const int MAX_RAILFLG = 1;       // １本のレールで持つフラグの個数

    public const int MAX_CPU_PARAM_2ND = 5;

    public const ulong CPU_FLG_NONE                  = 0x00000000;
    /// <summary>
    /// Each CPU flag is one bit, from 0 to 6, so several can be set together.
    /// </summary>
    public const ulong CPU_FLG_NO_OUTRUN             = (1<<0); // アウトラン
    public const ulong CPU_FLG_LEFT_LINE             = (1<<1); // 左行間距離
    public const ulong CPU_FLG_RIGHT_LINE            = (1<<2); // 右行間距離
    public const ulong CPU_FLG_BREAKE                = (1<<3); // ブレーキさせる
    public const ulong CPU_FLG_SCRIPT_SPEED          = (1<<4); // 漫画による速度設定
    public const ulong CPU_FLG_PLAYER_LINE           = (1<<5); // プレイヤー進路追従ルール
    public const ulong CPU_FLG_MY_LINE               = (1<<6); // 自分進路追従ルール

    public const float DRIFT2_FIRE_FRAME = 0.5f;   // ドリフト２の余韻
    public const string InGamePath = "/InGameData/";
    /// <summary>
    /// eStoryMax is 6, the count of the entries before it.
    /// </summary>
    public enum eStory
    {
        eHQXXXX,
        eE233,
        eTQ5050,
        eTQ5000,
        eTQ300,
        eTQ8500,
        eStoryMax,
    }
}
