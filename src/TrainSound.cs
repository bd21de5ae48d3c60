/*
 * Drives a train's audio each frame from UpdateSound. A 0..1 volume comes from the train speed and
 * is muted while the train sleeps or its top body is in certain battle states. That volume,
 * together with Mgr.SoundVol, scales the running, bridge, SE, motor and rain outputs, and the
 * bridge and rain layers fade through cInter values. Unless the train sleeps, the motor loop
 * follows the notch and a running clip is queued from km/h. LoadSound starts asynchronous loads
 * whose callbacks unsubscribe once their own asset arrives. The one-shot SE helpers play clips
 * from Mgr.SoundMgr, picked at random where the clips are arrays.
 */
using UnityEngine;
using System;

public class TrainSound : ClassBase {

	public	AudioSource		mAudio;
	public	AudioSource		mBridghAudio;
	public	AudioSource		mSEAudio;
	public	BGMPlayer		mRainAudio;
	public	BGM				RainBGM;
	public	AudioClip[]		mClipList;
	public	AudioClip[]		mBridghClipList;
	public	TrainUI			mTrainUI;
	public	bool			IsMoter = false;
	public	BGMPlayer		MoterPlayer;
	public	float			Vol;
	public	float			Speed = 0;
	public	int				PlayClipNo = 0;
	public	MoterSound		mMoter = new MoterSound();
	/// <summary>
	/// Fade factor for the bridge layer, moving between 0 and 1 as the train enters or leaves a
	/// bridge.
	/// </summary>
	cInter					BridghVol = new cInter();
	cInter					RainVol = new cInter();
	[Button("StartRain", "雨音開始")]public int	_rain_start;
	/// <summary>
	/// The previous frame's bridge state, used to play the bridge clip once on entry.
	/// </summary>
	bool	old_bridgh = false;
	float	sound_vol = 1.0f;
	float	mgr_vol = 1.0f;
	
	void Start()
	{
		BridghVol.Set(0);
		RainVol.Set(0);
	}

	public	void	LoadSound()
	{
		LoadStartBGM( "rain_in");

		Mgr.LoadMoterComp += new Action<string, MoterSound>(LoadEndMoter);
		Mgr.LoadStartMoterSound( "moter", "MoterTbl", "Moter", mMoter);
	}

	public	void	LoadEndMoter(string name, MoterSound moter)
	{
		// The completion event is shared, so completions for other MoterSound instances are
		// ignored and the handler stays subscribed.
		if( moter != mMoter)
		{
			return;
		}
		Mgr.LoadMoterComp -= new Action<string, MoterSound>(LoadEndMoter);
		
		IsMoter = true;
	}

	public override void LoadEndBGM(string bgm_name, BGM bgm)
	{
		// Unsubscribes and keeps the BGM only for "rain_in"; other names leave the handler
		// attached.
		if( bgm_name == "rain_in")
		{
			Mgr.LoadBGMComp -= new Action<string, BGM>(LoadEndBGM);
			RainBGM = bgm;
		}
	}

	public	void	RainSE( float vol, float t)
	{
		RainVol.Set( cInter.eInter.eSub, vol, t);

		// The rain loop is started only if it is not already playing; otherwise only the fade
		// target changes.
		if( !mRainAudio.IsPlay())
		{
			mRainAudio.Play( RainBGM.loop, RainBGM.sound_table, true, 0);
		}
	}

	void	StartRain(){ RainSE( 1.0f, 1.0f);}

	public	void StopRain( float t)
	{
		mRainAudio.Stop( t);
	}

	public	void UpdateSound( float update_speed, TrainOrg train)
	{
		if( train == null)
		{
			return;
		}

		// Vol is the train speed clamped to 0..1 further down. TRAIN_PARAM_SLEEP or a flying or crash
		// state mutes it.
		Vol = train.GetSpeed();
		if( train.mBtlTrain.ChkFlg( Define.TRAIN_PARAM_SLEEP))
		{
			Vol = 0;
		}

		if( train.GetTopTrainBody().ChkBtlFlg( 
			TrainBody.eTrailBtlFlg.eTBF_DOSAN_SKY,
			TrainBody.eTrailBtlFlg.eTBF_CLASH_STOP,
			TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY))
		{
			Vol = 0;
		}
		if( train.mBtlTrain.ChkFlg( Define.TRAIN_PARAM_BRIDGE_TOP))
		{
			// BridghVol ramps up on a bridge and down off it. PlayBridgh fires only on the frame
			// old_bridgh turns true.
			BridghVol.MathChangeEnd( cInter.eInter.eSub, 1.0f, 0, false);
		
			if( !old_bridgh)
			{
				PlayBridgh();
			}
			old_bridgh = true;
		}
		else
		{
			BridghVol.MathChangeEnd( cInter.eInter.eSub, 0, 1.0f, false);
			
			old_bridgh = false;
		}

		BridghVol.UpDate( update_speed);
		RainVol.UpDate( update_speed);

		if( Vol < 0)
		{
			Vol = 0;
		}
		if( Vol >= 1.0f)
		{
			Vol = 1.0f;
		}

		mgr_vol = Mgr.SoundVol();
		sound_vol = Vol * mgr_vol;
		// Example: with Vol 0.5 and SoundVol 0.8, sound_vol is 0.4 and mAudio.volume is 0.32.
		mAudio.volume = sound_vol * mgr_vol;

		mSEAudio.volume = mgr_vol;

		mBridghAudio.volume = sound_vol * BridghVol.Get();

		MoterPlayer.OverRideVol( mgr_vol * mgr_vol);

		mRainAudio.OverRideVol( Mgr.GetRainVol() * RainVol.Get() * mgr_vol * mgr_vol);

		// While sleeping, volumes are still updated, but the motor and running sounds are not
		// advanced.
		if( train.mBtlTrain.ChkFlg( Define.TRAIN_PARAM_SLEEP))
		{
			return;
		}
		UpdateMoter( train);
		UpdateRunSound( train);
	}

	void	UpdateMoter( TrainOrg train)
	{
		// PlaySENotch holds the notch's sound table entry plus one, so 0 means no motor loop.
		// Example: Notch 2 with sound[2] = 1 stores 2 and plays moter_clip[1] with moter_tbl[1]. A
		// new clip starts only when this stored value changes.
		if( train.mBtlTrain.Notch > 0 &&
			train.mBtlTrain.PlaySENotch != (train.mBtlTrain.OrgInfo.pNotch_Info.sound[train.mBtlTrain.Notch] + 1))
		{
			if( train.mBtlTrain.PlaySENotch > 0)
			{
				MoterPlayer.Loop_Player.Stop();
			}
			if( train.GetSpeed() <= 0.5f && train.mBtlTrain.PlaySENotch <= 0)
			{
			}

			train.mBtlTrain.PlaySENotch = train.mBtlTrain.OrgInfo.pNotch_Info.sound[train.mBtlTrain.Notch] + 1;

			// On an out-of-range entry it logs and returns with PlaySENotch already updated, so it
			// does not retry until the value changes.
			if( train.mBtlTrain.PlaySENotch - 1 < 0 ||
				train.mBtlTrain.PlaySENotch - 1 >= mMoter.moter_clip.Length ||
				train.mBtlTrain.PlaySENotch - 1 >= mMoter.moter_tbl.Length)
			{
				Debug.LogError( "UpdateMoter!!");
				return;
			}
			MoterPlayer.Play( mMoter.moter_clip[ train.mBtlTrain.PlaySENotch - 1],
				mMoter.moter_tbl[ train.mBtlTrain.PlaySENotch - 1], true, mgr_vol * 100.0f);
		}
		else if( train.mBtlTrain.Notch <= 0 && train.mBtlTrain.PlaySENotch > 0)
		{
			// At notch 0 or below, the stored value drops to the notch and the loop stops, so the
			// next positive notch restarts it.
			train.mBtlTrain.PlaySENotch = train.mBtlTrain.Notch;
			MoterPlayer.Loop_Player.Stop();
		}
	}

	/// <summary>
	/// Queues the next clip only after the previous one-shot ends, which chains clips for a
	/// continuous sound.
	/// </summary>
	void UpdateRunSound( TrainOrg train)
	{
		if( mAudio.isPlaying)
		{
			return;
		}

		Speed = mTrainUI.km;
		if( Speed < 15)
		{
			Speed = 15;
		}
		// The index goes up one step per 5 km/h: 47 km/h gives (int)9.4 - 3 = 6, and anything
		// under 15 km/h gives 0. The result is then clamped to the clip list.
		PlayClipNo = (int)(Speed / 5) - 3;

		if( PlayClipNo < 0)
		{
			PlayClipNo = 0;
		}
		if( PlayClipNo >= mClipList.Length)
		{
			PlayClipNo = mClipList.Length-1;
		}

		if( train.mBtlTrain.ChkFlg( Define.TRAIN_PARAM_BRIDGE_TOP))
		{
			PlayBridgh();
		}
		else
		{
			mAudio.PlayOneShot( mClipList[ PlayClipNo]);
		}
	}

	/// <summary>
	/// Plays the same index from both lists, so mBridghClipList needs at least PlayClipNo+1 clips.
	/// </summary>
	public	void PlayBridgh()
	{
	 	mAudio.PlayOneShot( mClipList[ PlayClipNo]);
		mBridghAudio.PlayOneShot( mBridghClipList[ PlayClipNo]);
	}

	public void PlayBackDrift(){
		if (Mgr == null || Mgr.SoundMgr == null) {
			return;
		}
		mSEAudio.PlayOneShot (Mgr.SoundMgr.BackDrift);
	}
	
	public void PlayBreakeOut(){
		if (Mgr == null || Mgr.SoundMgr == null || Mgr.SoundMgr.BrakeOut.Length <= 0) {
			return;
		}
		// The integer Random.Range excludes its maximum, so any index it returns is valid.
		int no = UnityEngine.Random.Range (0, Mgr.SoundMgr.BrakeOut.Length);
		mSEAudio.PlayOneShot (Mgr.SoundMgr.BrakeOut[no]);
	}

	public void PlayClash( int org){
		if (Mgr == null || Mgr.SoundMgr == null || Mgr.SoundMgr.Clash.Length <= 0) {
			return;
		}
		int no = UnityEngine.Random.Range (0, Mgr.SoundMgr.Clash.Length);
		// An org of 0 plays at full one-shot volume; any other value plays at half.
		if( org == 0)
		{
			mSEAudio.PlayOneShot (Mgr.SoundMgr.Clash[no]);
		}
		else
		{
			mSEAudio.PlayOneShot (Mgr.SoundMgr.Clash[no], 0.5f);
		}
	}

	public void PlayRainHit( int org){
		if (Mgr == null || Mgr.SoundMgr == null || Mgr.SoundMgr.RainHit.Length <= 0) {
			return;
		}
		int no = UnityEngine.Random.Range (0, Mgr.SoundMgr.RainHit.Length);
		if( org == 0)
		{
			mSEAudio.PlayOneShot (Mgr.SoundMgr.RainHit[no]);
		}
		else
		{
			mSEAudio.PlayOneShot (Mgr.SoundMgr.RainHit[no], 0.5f);
		}
	}

	public void PlayJump(){
		if (Mgr == null || Mgr.SoundMgr == null) {
			return;
		}
		mSEAudio.PlayOneShot (Mgr.SoundMgr.Jump);
	}

	public void PlayLideOn(){
		if (Mgr == null || Mgr.SoundMgr == null) {
			return;
		}
		mSEAudio.PlayOneShot (Mgr.SoundMgr.LideOn);
	}

	public void PlayOneWheel(){
		if (Mgr == null || Mgr.SoundMgr == null) {
			return;
		}
		mSEAudio.PlayOneShot (Mgr.SoundMgr.OneTrack);
	}
}
