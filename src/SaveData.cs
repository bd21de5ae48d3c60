/*
 * Holds progress flags in bit arrays for stories and trains. A new instance starts with story 0
 * open, and train 0 both open and in use.
 */
using UnityEngine;

public class SaveData {

	public cBit32Array OpenStoryFlg;
	public cBit32Array ClearStoryFlg;

	public cBit32Array OpenTrainFlg;
	public cBit32Array UseTrainFlg;

	public SaveData()
	{
		OpenStoryFlg = new cBit32Array(2) {};
		OpenStoryFlg.SetFlg(0,true);
		ClearStoryFlg = new cBit32Array(2);

		int max = 2;

		OpenTrainFlg = new cBit32Array(max);
		UseTrainFlg = new cBit32Array(max);

		OpenTrainFlg.SetFlg(0,true);
		UseTrainFlg.SetFlg(0,true);

	}

	public bool IsOpenStory(Define.eStory story)
	{
		return OpenStoryFlg.ChkFlg((int)story);
	}

	public bool IsClearStory(Define.eStory story)
	{
		return ClearStoryFlg.ChkFlg((int)story);
	}

	public int GetOpenTrainCnt()
	{
		int cnt = 0;

		// Counts by testing indices 0 through 31, so a train numbered 32 or higher never adds to
		// the count.
		for(int ii=0; ii<32; ii++)
		{
			if(OpenTrainFlg.ChkFlg(ii))
			{
				cnt++;
			}
		}
		return cnt;
	}

	public bool IsUseTrain(int no)
	{
		return UseTrainFlg.ChkFlg(no);
	}

	public bool IsOpenTrain(int no)
	{
		return OpenTrainFlg.ChkFlg(no);
	}

	public void UseTrain(int no)
	{
		// Opening the train first keeps every used train also marked open.
		OpenTrain(no);
		UseTrainFlg.SetFlg(no,true);
	}

	public void OpenTrain(int no)
	{
		OpenTrainFlg.SetFlg(no,true);
	}
}
