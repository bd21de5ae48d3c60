/*
 * Plays one music clip through Loop_Player, with an optional SoundTable section looped by hand and
 * a volume interpolated in mVol. Play sets the clip, start time and volume, then a coroutine keeps
 * calling Play every 0.02 s until the source reports playing. Update advances any volume fade and,
 * when a fade started by Stop ends, stops the source and clears its clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundTable{
	public string Title;
	public float StartTime=0,LoopTime=0,EndTime=0;
}
public class BGMPlayer : MonoBehaviour {
	public AudioSource Loop_Player;
	private SoundTable PlayTable=null;
	public int BGMNo=-1;
	public bool toStop=false;
	cInter mVol=new cInter();
	// Use this for initialization
	private void Awake () {
		Vol(1,0);
	}

	void Update () {
		if(!mVol.IsStop()){
			mVol.UpDate(cGameMgr.Instance.DeltaTime);
			Loop_Player.volume=mVol.Get();
			if(mVol.IsStop()&&toStop){
				Loop_Player.Stop();
				Loop_Player.clip=null;
			}
		}
		// Past EndTime, playback jumps back by EndTime-LoopTime; with LoopTime 10 and EndTime 90,
		// time 90.02 becomes 10.02.
		if(PlayTable!=null&&Loop_Player.time>PlayTable.EndTime){
			Loop_Player.time-=PlayTable.EndTime-PlayTable.LoopTime;
		}
	}
	public void Play(AudioClip main,SoundTable playtable,bool is_loop=true,float vol=100){
		if(main==null){
			Debug.LogError("Main Null!!");
			return;
		}
		PlayTable=playtable;
		Loop_Player.clip=main;
		Loop_Player.loop=is_loop;
		if(PlayTable!=null){
			Loop_Player.time=PlayTable.StartTime;
			// A non-positive EndTime is replaced by the clip length in the caller's table.
			if(PlayTable.EndTime<=0){
				PlayTable.EndTime=main.length;
			}
		}else{
			Loop_Player.time=0;
		}
		mVol.Set(vol/100);
		Loop_Player.volume=mVol.Get();
		Loop_Player.Play();
		toStop=false;
		StartCoroutine(PlayChk());
	}
	public bool IsPlay(){
		return Loop_Player.isPlaying;
	}

	public void Stop(float fade_time){
		if(!Loop_Player.isPlaying){
			return;
		}
		if(toStop){
			return;
		}
		toStop=true;
		mVol.Set(cInter.eInter.eFlat, 0, fade_time);
		Loop_Player.volume=mVol.Get();
	}
	IEnumerator PlayChk(){
		yield return new WaitForSeconds(0.02f);
		while(true){
			if(!Loop_Player.isPlaying){
				Debug.LogError ("No Playng!!");
				Loop_Player.Play();
				yield return new WaitForSeconds(0.02f);
			}else{
				break;
			}
		}
	}
	public void Vol(float to,float t){
		if (t <= 0) {
			mVol.Set(to);
		}else{
			mVol.Set(cInter.eInter.eFlat, to, t);
		}
		Loop_Player.volume=mVol.Get();
	}
	public void OverRideVol(float vol){
		Loop_Player.volume=vol;
	}
}
