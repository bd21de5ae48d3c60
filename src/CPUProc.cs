using UnityEngine;

/// <summary>
/// The computer driver's mode, its parameters and its braking flags.
/// </summary>
public class CPUProc
{
	public Define.eCPU m_CPU;				//標準モード
	public cBit32 m_CPUFlg = new cBit32();	//フラグ群
	/// <summary>
	/// Always 5 entries. Set(mode, pa) reads pa[0..4], so pa needs at least 5 entries.
	/// </summary>
	public float[] param = new float[5];	//標準モード用のパラメータ
	public float m_WaitFrame = 0;			//標準モード用 ブレーキ　ノッチ毎に待ちフレームを作る
	public float m_ModeChangeFrame = 0;
	public float m_BreakeSpeed = -1f;

	/// <summary>
	/// m_CPUFlg bits as TrainBody names them; script 480 sets RIGHT_LINE for a positive side and
	/// LEFT_LINE for a negative one.
	/// </summary>
	public enum eFlg : ulong
	{
		eFlg_LeftPriority = Define.CPU_FLG_LEFT_LINE,
		eFlg_RightPriority = Define.CPU_FLG_RIGHT_LINE,
	}

	public void Init()
	{
		this.m_CPUFlg.Set(Define.CPU_FLG_NONE);
		this.m_CPU = Define.eCPU.eCPU_NORM;
		for (int i = 0; i < 5; ++i) {
			param [i] = 0;
		}
		this.m_WaitFrame = 0;
		this.m_ModeChangeFrame = 0;
		this.m_BreakeSpeed = -1f;
		if(cGameMgr.Instance.mControll != null) //仮
		{
            if (cGameMgr.Instance.mControll.mCPURoot != null)
                cGameMgr.Instance.mControll.mCPURoot.ChangeCPUMode();
        }
	}

	public void Set(Define.eCPU cpu,float[] pa){
		this.m_CPU = cpu;
		for(int i = 0 ; i < 5 ; ++i){
			param [i] = pa [i];
		}
		this.m_ModeChangeFrame = 0;
        if (cGameMgr.Instance.mControll != null) //仮
        {
            if (cGameMgr.Instance.mControll.mCPURoot != null)
                cGameMgr.Instance.mControll.mCPURoot.ChangeCPUMode();
        }
    }

	/// <summary>
	/// Fills only param[0..3], leaves param[4] as it was, and does not reset m_ModeChangeFrame.
	/// </summary>
	public void Set(cpu_data p)
	{
		this.m_CPU = (Define.eCPU)p.run_type;
		param[0] = p.min_len;
		param[1] = p.max_len;
		param[2] = p.max_speed;
		param[3] = p.min_speed;
        if (cGameMgr.Instance.mControll != null) //仮
        {
            if (cGameMgr.Instance.mControll.mCPURoot != null)
                cGameMgr.Instance.mControll.mCPURoot.ChangeCPUMode();
        }
    }

	public void SetCpuBreake(float speed)
	{
        this.m_BreakeSpeed = cGameMgr.Instance.DSpeed(speed); //列車情報から出す
		// CPU_FLG_BREAKE means computer braking and is on only when the converted speed is above 0.
		this.SetFlg(Define.CPU_FLG_BREAKE,this.m_BreakeSpeed > 0f);
	}

	public bool IsCpuBreake()
	{
		return this.ChkFlg(Define.CPU_FLG_BREAKE);
	}
	public void SetFlg(ulong flg,bool f)
	{
		this.m_CPUFlg.SetFlg(flg,f);
	}
	public bool ChkFlg(ulong flg)
	{
		return this.m_CPUFlg.ChkFlg(flg);
	}


}
