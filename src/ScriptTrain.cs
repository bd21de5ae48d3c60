using UnityEngine;

//前から流れてくる列車
public class ScriptTrain
{
	public TrainOrg org;
	public cInter speed;

	public ScriptTrain( TrainOrg _org )
	{
		org = _org;
		// Sets CPU_FLG_SCRIPT_SPEED on the battle train so this oncoming train is driven by the CPU
		// side.
		org.mBtlTrain.SetCPUFlg( Define.CPU_FLG_SCRIPT_SPEED, true );
		speed = new cInter();
	}

}
