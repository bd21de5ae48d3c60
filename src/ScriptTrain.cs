using UnityEngine;

//前から流れてくる列車
public class ScriptTrain
{
	public TrainOrg org;
	public cInter speed;

	public ScriptTrain( TrainOrg _org )
	{
		org = _org;
		// Sets CPU flag bit 16 on the battle train so this oncoming train is driven by the CPU
		// side.
		org.mBtlTrain.SetCPUFlg( 16ul, true );
		speed = new cInter();
	}

}
