using UnityEngine;

/// <summary>
/// Keeps one train's battle state. That state is a 64-bit flag word whose bits come from
/// eBtlTrainFlg and eFlg, a CPUProc for computer driving, and three interpolators: speed-up,
/// clash-down and displayed level. It also keeps an additive speed bonus and a multiplier, each
/// with a floor. Awake resets these to neutral values. UpDateBtlParam must be called every update,
/// or the interpolators stay where they are.
/// </summary>
public class BtlTrain: MonoBehaviour 
{

	public TrainOrgInfo OrgInfo;				//列車情報
	/// <summary>
	/// Stored as 64 bits so the bits from 31 through 38 used by eBoost, eDosanJump and eFlg fit.
	/// </summary>
	public ulong m_Flg = 0;
	public CPUProc m_CPUProc;

	public cInter m_ClashDownFrame = new cInter();//衝突が起こると一時的に以下の定数が乗算される
	public float m_Comp = 500f;

	public cInter m_SpeedUpFrame = new cInter();//一時的な速度アップ

	public float m_TrainOrg_Add = 0f;				//初速度	速度をさらにあげるだけ
	public float m_TrainOrg_AddPer = 1f;			//初速度		何倍に上げるか指定する

	private float m_TrainLv = 0f;			//戦闘で加算される数値
	private cInter m_ViewTrainLv = new cInter();

	public eControll m_Controll = eControll.eAT;

	public float m_GasTarbinPower = 1f;		//ガスタービン使えば1.2倍になる

	public int Notch = 0;
	public int PlaySENotch = 0;
	public int Break = 0;//ブレーキ弁

	public float m_Breake_Frame = 0;//カオスブレーキング用
	public float m_OldBreake_Frame = 0;//カオスブレーキング用
	public float m_Breake_ReleaseFrame = 0;//カオスブレーキング用

	public bool CompFlg = false;
	public int m_OutRunCnt = 0; //オーバーランの回数
	public enum eControll
	{
		eAT,
		eMT,
		eCONT_CPU,
		eSCRIPT,
	};

	/// <summary>
	/// Bits of m_Flg as TrainOrg names them. They are Define.TRAIN_PARAM_* where one fits; other
	/// code uses some of them directly: TRAIN_PARAM_SLEEP, 16384 (eNoUpdate, script 126 with Sleep,
	/// CPURoot, TrainSound), TRAIN_PARAM_BRIDGE_TOP, 1024 (eBridge, TrainSound's bridge sound) and
	/// TRAIN_PARAM_SC_GO, 131072 (eSafety, script 171).
	/// eBoost and eDosanJump have no counterpart and take bits above Define's, which end at bit 30.
	/// </summary>
	public static class eBtlTrainFlg
	{
		public const ulong eBreaking = Define.TRAIN_PARAM_BREAKE;
		public const ulong eFireBreaking = Define.TRAIN_PARAM_SP_BREAKE;	// BreakeSP
		public const ulong eClash = Define.TRAIN_PARAM_CLASH;
		public const ulong eTopOut = Define.TRAIN_PARAM_TOP_OUTRUN;
		public const ulong eOtherOut = Define.TRAIN_PARAM_OTHER_OUTRUN;
		public const ulong eBridge = Define.TRAIN_PARAM_BRIDGE_TOP;
		public const ulong eNoUpdate = Define.TRAIN_PARAM_SLEEP;
		public const ulong eKuten = Define.TRAIN_PARAM_SC_KUTEN;
		public const ulong eTrainStop = Define.TRAIN_PARAM_SC_STOP;
		public const ulong eSafety = Define.TRAIN_PARAM_SC_GO;
		public const ulong eKutenStart = Define.TRAIN_PARAM_DRIFT2;		// set by TrainOrg.SetDrift2
		public const ulong eOneDriftFalse = Define.TRAIN_PARAM_ONE_DRIFT_FALSE;
		public const ulong eBack = Define.TRAIN_PARAM_BACK;
		public const ulong eStop = Define.TRAIN_PARAM_FRONT_STOP;
		public const ulong eBoost = 1ul << 31;
		public const ulong eDosanJump = 1ul << 32;
	}

	/// <summary>
	/// More bits of m_Flg, used by TrainBody with a (ulong) cast; above eBtlTrainFlg's bits.
	/// </summary>
	public enum eFlg : ulong
	{
		sudo_stop_50 = 1ul << 33,
		force_outrun = 1ul << 34,
		no_outrun = 1ul << 35,
		eCheck_Jump = 1ul << 36,
		NoLeftColision = 1ul << 37,
		QTEOn = 1ul << 38,
	}
	public float Tlk;

	public float NotchPer = 1;	//ノッチごとに何倍の力になるか
	public float NotchMaxSpeed = 0;	//ノッチごとの最高速度
	public float add_per = 0;
	public float old_add_per = 0;

	public void SetCPUFlg(ulong flg, bool f = true)
	{
		this.m_CPUProc.SetFlg(flg, f);
	}

	public void SetCPUMode(Define.eCPU mode, float[] p)
	{
		this.m_CPUProc.Set(mode, p);
	}

	public void SetCPUMode(cpu_data p)
	{
		this.m_CPUProc.Set(p);
	}

	public void SetCpuBreake(float speed)
	{
		m_CPUProc.SetCpuBreake(speed);
	}

	/// <summary>
	/// Creates a CPUProc if none is assigned and resets it, which may also call
	/// CPURoot.ChangeCPUMode. It starts both multipliers at 1, then sets Add to 0 and AddPer to 1.
	/// </summary>
	void Awake(){
		if(this.m_CPUProc == null){
			this.m_CPUProc = new CPUProc();
		}
		this.m_CPUProc.Init();
		this.m_SpeedUpFrame.Set(1f);
		this.m_ClashDownFrame.Set(1f);
		this.m_ViewTrainLv.Set();
		this.InitAdd();
	}

	public void InitAdd(){
		this.SetAdd(0,0f);		
		this.SetAddPer(1f);
		this.m_GasTarbinPower = 1f;
	}

	public void SetFlg(ulong flg,bool b = true)
	{
		if(b){
			m_Flg |= flg;
		}else{
			m_Flg &= ~flg;
		}
	}

	/// <summary>
	/// Returns true if any bit of flg is set. For example, ChkFlg(eBoost | eClash) is true when
	/// only eClash is on.
	/// </summary>
	public bool ChkFlg(ulong flg)
	{
		return ((m_Flg & flg) == 0)?false:true;
	}

	//speedup xx% 「t」秒で目標を達成する
	public void SpeedUp(float per,float t)
	{
		this.m_SpeedUpFrame.Set(cInter.eInter.eAdd, per, 1f, t);
	}


	public void InitTrainLv(){
		this.m_TrainLv = 0f;
	}
	public void AddTrainLv(float add){
		this.m_TrainLv += add;
	}

	/// <summary>
	/// Averages the level summed by AddTrainLv over cnt + 1 samples and negates it for a backward
	/// run. For example, a sum of 6 with cnt 2 gives 2, or -2 when is_back is true. The displayed
	/// value then eases toward that result.
	/// </summary>
	public void MathLv(int cnt,bool is_back){
		this.m_TrainLv /= (cnt + 1);
		if(is_back){
			this.m_TrainLv *= -1f;
		}
		this.m_ViewTrainLv.Set(cInter.eInter.eAddSub,this.m_TrainLv,0.5f);
	}

	public float GetTrainLv(){
		return this.m_ViewTrainLv.Get();	
	}

	/// <summary>
	/// Returns whether the displayed level's interpolation has stopped.
	/// </summary>
	public bool IsUpDateLv(){
		return this.m_ViewTrainLv.IsStop();
	}

	//update
	public void UpDateBtlParam(float update_frame){
		this.m_SpeedUpFrame.UpDate(update_frame);
		this.m_ClashDownFrame.UpDate(update_frame);
		this.m_ViewTrainLv.UpDate(update_frame);
	}

	//衝突が起こると一時的に以下の定数が乗算される
	public void ClashHit(float add,float per,float sub_per = 0.7f,float t = 1f){
		this.SetAdd(add);		
		this.SetAddPer(per);		
		this.m_TrainOrg_AddPer = per;
		this.m_ClashDownFrame.Set(cInter.eInter.eAdd, sub_per, 1f, t);
	}


	/// <summary>
	/// When the current value is positive, caps each input at 110% of it. For example, with Add at
	/// 100, an add of 150 becomes 110. The usual floors from SetAdd and SetAddPer still apply.
	/// </summary>
	public void ClashHitUp(float add,float per){
		if (this.m_TrainOrg_Add > 0) {
			if (add >= (this.m_TrainOrg_Add * 1.1f)) {
				add = this.m_TrainOrg_Add * 1.1f;
			}
		}

		if (this.m_TrainOrg_AddPer > 0) {
			if (per >= (this.m_TrainOrg_AddPer * 1.1f)) {
				per = this.m_TrainOrg_AddPer * 1.1f;
			}
		}
		this.SetAdd(add);		
		this.SetAddPer(per);		
		this.m_ClashDownFrame.Set(cInter.eInter.eAdd, 1.1f, 1f, 1f);
	}

	/// <summary>
	/// Raises the power to 1.2 and sets TRAIN_PARAM_TARBIN, which is the flag IsGasTarbin reads.
	/// </summary>
	private void GasTarbin(){
		this.m_GasTarbinPower = 1.2f;
		this.SetFlg(Define.TRAIN_PARAM_TARBIN,true);
	}

	public bool IsGasTarbin(){
		return this.ChkFlg(Define.TRAIN_PARAM_TARBIN);
	}

	private float GetGasTarbinPower(){
		return this.m_GasTarbinPower;
	}

	private void Engine(){
		this.SetFlg(Define.TRAIN_PARAM_ENGINE, true);
	}

	private bool IsEngine(){
		return this.ChkFlg(Define.TRAIN_PARAM_ENGINE);
	}

	public bool IsScriptSpeed()
	{
		return this.m_CPUProc.ChkFlg(Define.CPU_FLG_SCRIPT_SPEED);
	}

	/// <summary>
	/// Clamps to the floor, so SetAdd(-5) stores 0 and SetAddPer(0.05f) stores 0.1.
	/// </summary>
	public void SetAdd(float add,float min = 0f){
		this.m_TrainOrg_Add = add;
		if(this.m_TrainOrg_Add < min){
			this.m_TrainOrg_Add = min;
		}
	}

	public void SetAddPer(float add,float min = 0.1f){
		this.m_TrainOrg_AddPer = add;
		if(this.m_TrainOrg_AddPer < min){
			this.m_TrainOrg_AddPer = min;
		}
	}

	public float GetAdd(){
		return this.m_TrainOrg_Add;
	}
	public float GetAddPer(){
		return this.m_TrainOrg_AddPer;
	}

	/// <summary>
	/// Goes through SetAdd, so with Add at 3, SumAdd(-5) stores 0 rather than -2.
	/// </summary>
	public void SumAdd(float add,float min = 0f){
		this.SetAdd((this.m_TrainOrg_Add + add),min);
	}

	private void MulAdd(float mul,float min = 0.1f){
		this.SetAdd(this.m_TrainOrg_Add * mul,min);
	}

	private void MulAddPer(float mul,float min = 0.1f){
		this.SetAddPer(this.m_TrainOrg_AddPer * mul,min);
	}

	public void AddOutRunCnt(){
		++this.m_OutRunCnt;
	}
}
