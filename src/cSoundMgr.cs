using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's sound manager (cGameMgr.SoundMgr): the shared SE clips and SE player, a pool of
/// BGMPlayers and the voice players. A BGM id is an id, not a channel: 0 is the menu, ScriptNo*100+slot
/// a comic's BGM, -1000.. a stage BGM. A player is tagged with the id it plays (BGMPlayer.BGMNo).
/// </summary>
public class cSoundMgr : MonoBehaviour {
	// UI
	public AudioClip	SelectSE;
	public AudioClip	CanselSE;
	public AudioClip	EnterSE;
	public AudioClip	AssertSE;
	// Battle
	public AudioClip	BtlSE_Hurange;
	public AudioClip	BtlSE_Breake;
	public AudioClip	Jump;
	public AudioClip	LideOn;
	public AudioClip	OneTrack;
	public AudioClip	BackDrift;
	public AudioClip[]	BrakeOut = new AudioClip[0];
	public AudioClip[]	Clash = new AudioClip[0];
	public AudioClip[]	RainHit = new AudioClip[0];

	public AudioSource	SE_Player;
	public BGMPlayer[]	BGM_Player;

	// An intro/loop BGM plays its intro first; the loop follows on the same player.
	BGM[]		WaitLoop;
	bool[]		WaitLoopFlg;
	List<AudioSource>	VoicePlayer = new List<AudioSource>();

	void Update () {
		if (WaitLoop == null) {
			return;
		}
		for (int i = 0; i < BGM_Player.Length && i < WaitLoop.Length; i++) {
			if (WaitLoop[i] != null && !BGM_Player[i].IsPlay()) {
				BGM	bgm = WaitLoop[i];
				WaitLoop[i] = null;
				BGM_Player[i].Play(bgm.loop, null, WaitLoopFlg[i], BGM_Player[i].Loop_Player.volume * 100f);
			}
		}
	}

	/// <summary>
	/// Plays bgm under id on the player already tagged with it, else on the first free one.
	/// vol is a percentage (100 = full).
	/// </summary>
	public void PlayBGM(int id, BGM bgm, bool is_loop = true, float vol = 100) {
		if (bgm == null || (bgm.loop == null && bgm.intro == null)) {
			Debug.LogError("PlayBGM Null!! " + id);
			return;
		}
		int	no = SearchBGM(id);
		if (no < 0) {
			no = SearchFreeBGM();
		}
		if (no < 0) {
			Debug.LogError("BGMPlayer Full!! " + id);
			return;
		}
		InitWaitLoop();
		WaitLoop[no] = null;
		BGM_Player[no].BGMNo = id;
		if (bgm.intro != null && bgm.sound_table == null) {
			BGM_Player[no].Play(bgm.intro, null, bgm.loop == null && is_loop, vol);
			if (bgm.loop != null) {
				WaitLoop[no] = bgm;
				WaitLoopFlg[no] = is_loop;
			}
		} else {
			BGM_Player[no].Play(bgm.loop, bgm.sound_table, is_loop, vol);
		}
	}

	/// <summary>
	/// to is 0..1, reached over t seconds.
	/// </summary>
	public void ChangeBGMVol(int id, float to, float t) {
		int	no = SearchBGM(id);
		if (no >= 0) {
			BGM_Player[no].Vol(to, t);
		}
	}

	public bool IsBGMPlay(int id) {
		int	no = SearchBGM(id);
		if (no < 0) {
			return false;
		}
		return BGM_Player[no].IsPlay() || (WaitLoop != null && WaitLoop[no] != null);
	}

	/// <summary>
	/// Fades the id out over fade seconds (at once when 0) and frees its tag, so the id no longer
	/// counts as playing and may start again on another player while this one fades.
	/// </summary>
	public void StopBGM(int id, float fade) {
		int	no = SearchBGM(id);
		if (no >= 0) {
			StopPlayer(no, fade);
		}
	}

	public void StopAllBGM(float fade) {
		for (int i = 0; i < BGM_Player.Length; i++) {
			if (BGM_Player[i].BGMNo != -1) {
				StopPlayer(i, fade);
			}
		}
	}

	/// <summary>
	/// Plays a voice on a player of its own, so the caller can stop it without cutting anything else.
	/// </summary>
	public AudioSource PlayVoice(AudioClip clip) {
		if (clip == null) {
			return null;
		}
		AudioSource	src = null;
		for (int i = 0; i < VoicePlayer.Count; i++) {
			if (!VoicePlayer[i].isPlaying) {
				src = VoicePlayer[i];
				break;
			}
		}
		if (src == null) {
			src = gameObject.AddComponent<AudioSource>();
			src.playOnAwake = false;
			VoicePlayer.Add(src);
		}
		src.loop = false;
		src.clip = clip;
		src.Play();
		return src;
	}

//=========================================================================================
	private int SearchBGM(int id) {
		for (int i = 0; i < BGM_Player.Length; i++) {
			if (BGM_Player[i].BGMNo == id) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The first player that is silent (the lowest first, so the menu BGM is on BGM_Player[0]),
	/// else the first one fading out with no id.
	/// </summary>
	private int SearchFreeBGM() {
		for (int i = 0; i < BGM_Player.Length; i++) {
			if (!BGM_Player[i].IsPlay() && (WaitLoop == null || WaitLoop[i] == null)) {
				return i;
			}
		}
		for (int i = 0; i < BGM_Player.Length; i++) {
			if (BGM_Player[i].BGMNo == -1) {
				return i;
			}
		}
		return -1;
	}

	private void StopPlayer(int no, float fade) {
		InitWaitLoop();
		WaitLoop[no] = null;
		BGM_Player[no].BGMNo = -1;
		BGM_Player[no].Stop(fade);
		// BGMPlayer only stops at the end of a running fade.
		if (fade <= 0f) {
			BGM_Player[no].Loop_Player.Stop();
		}
	}

	private void InitWaitLoop() {
		if (WaitLoop == null || WaitLoop.Length != BGM_Player.Length) {
			WaitLoop = new BGM[BGM_Player.Length];
			WaitLoopFlg = new bool[BGM_Player.Length];
		}
	}
}
