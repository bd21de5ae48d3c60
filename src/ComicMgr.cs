/*
 * Parses binary comic scripts into page objects, resolves their sprites, sound effects and BGM
 * from asset bundles, and places checker objects along rails for story events, rain, CPU data and
 * stations. Callers first fill the event, rain, CPU and station lists through the Init and Add
 * methods. _LoadComicData then reads one comic file per event into ComicList, with ReadIndex
 * acting as the shared byte cursor for every Read method. _LoadStart resolves each page's assets
 * through name caches shared by all pages, builds the page and then loads the FVT ids gathered
 * while parsing. SetRailEvent matches pages to event checkers by script number, so it finds them
 * only after the comics are read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ComicMgr : ClassBase {

	public UIPanel						mPanel;
	public ScriptEngine					mScriptEngine;

	public string						StationAssetName;

	public int							StationLine;

	public GameObject					ComicKomaTree;
	public GameObject					KomaPrefab;
	public GameObject					ScriptPagePrefab;
	
	/// <summary>
	/// Byte cursor into the comic binary being parsed. ReadComic resets it to 0 and LoadComic moves
	/// it past the header, after which each Read method continues from where the previous one
	/// stopped.
	/// </summary>
	public int							ReadIndex;

	/// <summary>
	/// Each name here is also used as a folder name under Mgr.DataPath when SearchComicData_Direct
	/// looks for comic files.
	/// </summary>
	public List<string>					ComicData_AssetList = new List<string>();
	public List<string>					ComicImage_AssetList = new List<string>();
	public List<string>					ComicSE_AssetList = new List<string>();
	
	/// <summary>
	/// Filled from ComicData_AssetList by the OpenComicAB variants and released by UnloadComicAB.
	/// The open methods append to it, so each call adds one entry per name.
	/// </summary>
	public List<AssetBundle>			ComicAB = new List<AssetBundle>();

	/// <summary>
	/// Parallel to ComicImage_AssetList and ComicSE_AssetList, one entry per name. An entry can be
	/// null when GetAssetBundle finds nothing, and the sprite and SE loops allow for that. Both
	/// lists are cleared on every open.
	/// </summary>
	public List<AssetBundle>			ComicImageAB = new List<AssetBundle>();
	public List<AssetBundle>			ComicSEAB = new List<AssetBundle>();
	
	/// <summary>
	/// Name-keyed caches shared by all pages. A file used by several comics is loaded once and
	/// found again by SearchSprite, SearchSE or SearchBGM.
	/// </summary>
	public List<Sprite>					MgrSpriteList = new List<Sprite>();
	public List<AudioClip>				MgrSEList = new List<AudioClip>();
	public List<BGM>					MgrBGMList = new List<BGM>();
	public List<StationData>			StationDataList = new List<StationData>();
	/// <summary>
	/// Each entry names a comic through event_no and gives a rail number and an offset for its
	/// checker. A negative rail_no means the comic is loaded but gets no checker.
	/// </summary>
	public List<event_data>				LoadComicList = new List<event_data>();
	public List<ScriptLine>				ComicList = new List<ScriptLine>();
	public List<event_data>				RainList = new List<event_data>();
	public List<cpu_data>				CpuDataList = new List<cpu_data>();
	/// <summary>
	/// Ids taken from commands 252 and 68 across all parsed comics. _LoadStart hands them to
	/// FVTMgr.LoadFVT as its last step.
	/// </summary>
	public List<int>					FVTList = new List<int>();

	/// <summary>
	/// Pool of audio sources. A player whose AudioGroup or AudioNo is negative counts as free; -1
	/// in both is the reset state.
	/// </summary>
	public List<AudioPlayer>			mAudioPlayerList = new List<AudioPlayer>();

	/// <summary>
	/// Template kept inactive under this object. SetRailEvent instantiates copies of it, one per
	/// placed checker.
	/// </summary>
	private EventChecker				EventCheckerPrefab;

	private StationChecker				StationCheckerPrefab;

	public UnityEngine.Shader	NoAlphaShader;

	/// <summary>
	/// Set by the first full run of Create. Open also checks it to decide whether Create still has
	/// to run.
	/// </summary>
	public bool					IsCreate;

	public bool					IsStory;
	public bool					IsBtl;

	public bool					IsFreeRun;

//=========================================================================================
	public void HideBG() {
		mScriptEngine.HideBG();
	}

	/// <summary>
	/// Creates the hidden koma and page templates if they are missing. On the first run only, it
	/// also tears down the scripts of existing pages and empties ComicList. Whenever 16 ms of real
	/// time have passed since t, it yields once so the frame can finish.
	/// </summary>
	public IEnumerator Create() {

		// t marks the start of the current frame's time budget. Each check below compares against
		// it and resets it after a yield.
		float	t = Time.realtimeSinceStartup;
		InitAudioPlayer();

		NoAlphaShader = UnityEngine.Shader.Find("Resources/Shader/Transparent Colored_NoAlpha");

		if (KomaPrefab == null) {
			KomaPrefab = Mgr.CreateObject("Prefab/ComicKoma");
			KomaPrefab.transform.parent = this.transform;
			KomaPrefab.transform.localPosition = Vector3.zero;
			KomaPrefab.transform.localScale = Vector3.one;
			KomaPrefab.SetActive(false);
		}

		if (Time.realtimeSinceStartup - t >= 0.016f) {
			yield return null;
			t = Time.realtimeSinceStartup;
		}

		if (ScriptPagePrefab == null) {
			ScriptPagePrefab = Mgr.CreateObject("Prefab/ScriptPage");
			ScriptPagePrefab.transform.parent = this.transform;
			ScriptPagePrefab.transform.localPosition = Vector3.zero;
			ScriptPagePrefab.transform.localScale = Vector3.one;
			ScriptPagePrefab.SetActive(false);
		}

		if (Time.realtimeSinceStartup - t >= 0.016f) {
			yield return null;
			t = Time.realtimeSinceStartup;
		}

		// The templates are checked before this guard, so later calls still recreate any that were
		// destroyed. Only the clearing below happens once.
		if (IsCreate) {
			yield break;
		}
		IsCreate = true;

		if (ComicList == null) {
			ComicList = new List<ScriptLine>();
		}

		// Pages with no script are skipped. Every page, including those without a script, is then
		// dropped from the list.
		for (int i = 0; i < ComicList.Count; i++) {
			if (ComicList[i].sc != null) {
				ComicList[i].sc.Remove();
			}
		}
		ComicList.Clear();
	}

	/// <summary>
	/// Rebuilds four chains of checkers on the rails: events, rain, CPU and stations. It advances
	/// the sub progress bar 0, 0.25, 0.5, 0.75, 1.0 as each phase ends, and does nothing outside
	/// play mode.
	/// </summary>
	public IEnumerator SetRailEvent() {
		if (!Application.isPlaying) {
			yield break;
		}
		Mgr.mLoadingBar.SetSub(0.0f, 0.1f);

		float	t = Time.realtimeSinceStartup;

		if (EventCheckerPrefab == null) {
			EventCheckerPrefab = Mgr.CreateObject("Prefab/EventChecker", this.transform).GetComponent<EventChecker>();
			EventCheckerPrefab.gameObject.SetActive(false);
		}
		if (Time.realtimeSinceStartup - t > 0.016f) {
			yield return null;
			t = Time.realtimeSinceStartup;
		}

		Vector3	p = Vector3.zero;

		int	index;
		int	i;

		// The manager's list is emptied and refilled from LoadComicList, so it mirrors the current
		// event data only.
		mScriptEngine.mEventCheckerMgr.mEventCheckerList.Clear();
		index = 0;
		for (i = 0; i < LoadComicList.Count; i++) {

			// A negative rail number excludes the event. A rail number that GetRail cannot resolve
			// is skipped the same way.
			if (LoadComicList[i].rail_no >= 0) {
				Rail	r = Mgr.mRailMgr.GetRail(LoadComicList[i].rail_no);
				if (r != null) {
					EventChecker	b = GameObject.Instantiate(EventCheckerPrefab);
					b.mEventCheckerMgr = mScriptEngine.mEventCheckerMgr;
					Mgr.InitTransform(r.transform, b.transform);
					// Only local z is set, to the event's offset, with x and y left at zero. The
					// checker therefore sits along the rail it was set up under by InitTransform.
					p.z = LoadComicList[i].offset;
					b.transform.localPosition = p;
					b.EventData = LoadComicList[i];
					// Gets null when no loaded page has this script number, for example when the
					// comic file was missing.
					b.mScriptLine = SearchScriptLine(LoadComicList[i].event_no);
					mScriptEngine.mEventCheckerMgr.mEventCheckerList.Add(b);
					// index counts only checkers actually added, so index - 1 is always the
					// previous added one. For example, if rails resolve for entries 0, 2 and 3 but
					// not 1, the chain is 0 -> 2 -> 3.
					if (mScriptEngine.mEventCheckerMgr.mEventCheckerList.Count > 1) {
						mScriptEngine.mEventCheckerMgr.mEventCheckerList[index - 1].Next = b;
					}
					index++;
				}
			}
		}
		Mgr.mLoadingBar.SetSub(0.25f, 0.1f);
		// After the bulk loops the yield threshold is 0.1 s, not the 16 ms used after single
		// prefab creations.
		if (Time.realtimeSinceStartup - t > 0.1f) {
			yield return null;
			t = Time.realtimeSinceStartup;
		}

		index = 0;
		mScriptEngine.mRainCheckerMgr.mEventCheckerList.Clear();
		for (i = 0; i < RainList.Count; i++) {
			Rail	r = Mgr.mRailMgr.GetRail(RainList[i].rail_no);
			if (r != null) {
				EventChecker	g = GameObject.Instantiate(EventCheckerPrefab);
				g.mEventCheckerMgr = mScriptEngine.mRainCheckerMgr;
				Mgr.InitTransform(r.transform, g.transform);
				p.z = RainList[i].offset;
				g.transform.localPosition = p;
				g.EventData = RainList[i];
				// Index is the position in RainList, not in the checker list. When earlier rails
				// are skipped, the two differ.
				g.Index = i;
				mScriptEngine.mRainCheckerMgr.mEventCheckerList.Add(g);
				if (mScriptEngine.mRainCheckerMgr.mEventCheckerList.Count > 1) {
					mScriptEngine.mRainCheckerMgr.mEventCheckerList[index - 1].Next = g;
				}
				index++;
			}
		}

		Mgr.mLoadingBar.SetSub(0.5f, 0.1f);
		if (Time.realtimeSinceStartup - t > 0.1f) {
			yield return null;
			t = Time.realtimeSinceStartup;
		}

		index = 0;
		mScriptEngine.mCpuCheckerMgr.mEventCheckerList.Clear();
		for (i = 0; i < CpuDataList.Count; i++) {
			// No local position or offset is assigned to CPU checkers. Each keeps the placement
			// InitTransform gives it.
			Rail	r = Mgr.mRailMgr.GetRail(CpuDataList[i].rail);
			if (r != null) {
				EventChecker	g = GameObject.Instantiate(EventCheckerPrefab);
				g.mEventCheckerMgr = mScriptEngine.mCpuCheckerMgr;
				Mgr.InitTransform(r.transform, g.transform);
				g.CpuData = CpuDataList[i];
				g.Index = i;
				mScriptEngine.mCpuCheckerMgr.mEventCheckerList.Add(g);
				if (mScriptEngine.mCpuCheckerMgr.mEventCheckerList.Count > 1) {
					mScriptEngine.mCpuCheckerMgr.mEventCheckerList[index - 1].Next = g;
				}
				index++;
			}
		}

		Mgr.mLoadingBar.SetSub(0.75f, 0.1f);
		if (Time.realtimeSinceStartup - t > 0.1f) {
			yield return null;
			t = Time.realtimeSinceStartup;
		}

		if (StationCheckerPrefab == null) {
			// Created only on the first call, like EventCheckerPrefab. Both are kept inactive as
			// templates.
			StationCheckerPrefab = Mgr.CreateObject("Prefab/StationChecker", this.transform).GetComponent<StationChecker>();
			StationCheckerPrefab.gameObject.SetActive(false);
		}
		if (Time.realtimeSinceStartup - t > 0.016f) {
			yield return null;
			t = Time.realtimeSinceStartup;
		}

		index = 0;
		mScriptEngine.mStationCheckerMgr.mStationList.Clear();
		for (i = 0; i < StationDataList.Count; i++) {
			Rail	r = Mgr.mRailMgr.GetRail(StationDataList[i].Rail);
			if (r != null) {
				StationChecker	s = GameObject.Instantiate(StationCheckerPrefab);
				Mgr.InitTransform(r.transform, s.transform);
				p.z = StationDataList[i].Offset;
				s.transform.localPosition = p;
				s.p = StationDataList[i];
				mScriptEngine.mStationCheckerMgr.mStationList.Add(s);
				if (mScriptEngine.mStationCheckerMgr.mStationList.Count > 1) {
					mScriptEngine.mStationCheckerMgr.mStationList[index - 1].Next = s;
				}
				index++;
			}
		}

		Mgr.mLoadingBar.SetSub(1.0f, 0.1f);
		if (Time.realtimeSinceStartup - t > 0.1f) {
			yield return null;
			t = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Linear search that returns the first page with a matching ScriptNo, or null if none matches.
	/// Every page in ComicList must have a script, because sc is dereferenced here.
	/// </summary>
	private ScriptLine SearchScriptLine(int script_no) {
		for (int i = 0; i < ComicList.Count; i++) {
			if (ComicList[i].sc.ScriptNo == script_no) {
				return ComicList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// First frees every pooled player that has finished playing, so SearchAudioPlayer can hand it
	/// out again. Then it advances the script engine by t.
	/// </summary>
	public void UpdateScript(float t) {
		for (int i = 0; i < mAudioPlayerList.Count; i++) {
			if (	mAudioPlayerList[i].AudioGroup >= 0
			||		mAudioPlayerList[i].AudioNo >= 0
			) {
				if (!mAudioPlayerList[i].Player.isPlaying) {
					mAudioPlayerList[i].AudioGroup = -1;
					mAudioPlayerList[i].AudioNo = -1;
				}
			}
		}
		if (mScriptEngine != null) {
			mScriptEngine.UpdateScript(t);
		}
	}

	public void UpdateScriptCam(float t) {
		if (mScriptEngine != null) {
			mScriptEngine.UpdateScriptCam(t);
		}
	}


	/// <summary>
	/// Linear search by Sprite.name. The loaders rename each sprite to its file name, so that is
	/// the key here.
	/// </summary>
	private Sprite SearchSprite(string sprite_name) {
		for (int i = 0; i < MgrSpriteList.Count; i++) {
			if (MgrSpriteList[i].name == sprite_name) {
				return MgrSpriteList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search by clip name, which the loaders set to the SE file name.
	/// </summary>
	private AudioClip SearchSE(string se_name) {
		for (int i = 0; i < MgrSEList.Count; i++) {
			if (MgrSEList[i].name == se_name) {
				return MgrSEList[i];
			}
		}
		return null;
	}

	private BGM SearchBGM(string bgm_name) {
		for (int i = 0; i < MgrBGMList.Count; i++) {
			// An intro/loop BGM has no sound table (and so no title) to match.
			if (MgrBGMList[i].sound_table != null && MgrBGMList[i].sound_table.Title == bgm_name) {
				return MgrBGMList[i];
			}
		}
		return null;
	}


	/// <summary>
	/// Does nothing beyond destroying the page at comic_index. An index outside ComicList throws.
	/// </summary>
	public void SetComic(int comic_index) {
		DestroyComic(comic_index);
	}

	public void DestroyComic(int comic_index) {
		ComicList[comic_index].DestroyComic();
	}

	/// <summary>
	/// Synchronous version of _LoadStart for editor use. It does no frame yielding.
	/// </summary>
	public void LoadStart_FromEditer() {

		InitAudioPlayer();
		// Opens only the image and SE bundles. ComicAB is not opened here but is still released by
		// UnloadAB at the end.
		OpenAB();

		for (int i = 0; i < ComicList.Count; i++) {

			for (int j = 0; j < ComicList[i].sc.SpriteFileList.Count; j++) {
				Sprite to_sprite = SearchSprite(ComicList[i].sc.SpriteFileList[j]);
				if (to_sprite != null) {
					ComicList[i].sc.SpriteList.Add(to_sprite);
				} else {
					// Tries each image bundle in list order. The first one that yields the sprite
					// wins, and the sprite is cached so later pages reuse it.
					for (int k = 0; k < ComicImageAB.Count; k++) {
						to_sprite = Mgr.Loader.LoadSprite(ComicImageAB[k], ComicList[i].sc.SpriteFileList[j], FilterMode.Bilinear);
						if (to_sprite != null) {
							to_sprite.texture.wrapMode = TextureWrapMode.Clamp;
							to_sprite.name = ComicList[i].sc.SpriteFileList[j];
							ComicList[i].sc.SpriteList.Add(to_sprite);
							MgrSpriteList.Add(to_sprite);
							break;
						}
					}
					// Still null here only when no bundle held the sprite or there were no image
					// bundles. The page then simply lacks that sprite.
					if (to_sprite == null) {
						Debug.LogError(ComicList[i].sc.SpriteFileList[j] + " Null!!");
					}
				}
			}

			for (int j = 0; j < ComicList[i].sc.SEFileList.Count; j++) {
				AudioClip se = SearchSE(ComicList[i].sc.SEFileList[j]);
				if (se != null) {
					ComicList[i].sc.SEList.Add(se);
				} else {
					for (int k = 0; k < ComicSEAB.Count; k++) {
						// Null bundle entries are skipped silently here, whereas _LoadStart logs
						// them.
						if (ComicSEAB[k] == null) {
							continue;
						}
						se = Mgr.Loader.LoadAudioClip(ComicSEAB[k], ComicList[i].sc.SEFileList[j]);
						if (se != null) {
							se.name = ComicList[i].sc.SEFileList[j];
							ComicList[i].sc.SEList.Add(se);
							MgrSEList.Add(se);
							break;
						}
					}
				}
			}

			for (int j = 0; j < ComicList[i].sc.BGMFileList.Count; j++) {
				BGM	bgm = SearchBGM(ComicList[i].sc.BGMFileList[j]);
				if (bgm != null) {
					// BGMList and BGMFileList share indexes because ReadBGM adds to both in the
					// same iteration.
					ComicList[i].sc.BGMList[j].BGMData = bgm;
				} else {

					// The bundle name is "bgm/" plus the lower-cased file name, so a file listed
					// as "Field" is looked up as "bgm/field".
					AssetBundle	ab = Mgr.Loader.GetAssetBundle("bgm/" + ComicList[i].sc.BGMFileList[j].ToLower());
					if (ab == null) {
						Debug.LogError("bgm/" + ComicList[i].sc.BGMFileList[j].ToLower() + " Null!!");
						continue;
					}

					// This new object replaces the BGM that ReadBGM created for this slot,
					// together with that object's sound table.
					bgm = new BGM();

					Mgr.Loader.LoadBGM(ab, bgm);
					// An intro/loop bundle has no sound table, so no title is kept for it.
					if (bgm.sound_table != null) {
						bgm.sound_table.Title = ComicList[i].sc.BGMFileList[j];
					}
					ComicList[i].sc.BGMList[j].BGMData = bgm;
					MgrBGMList.Add(bgm);

					// Unload(false) frees the bundle but keeps the assets already loaded from it,
					// so the BGM data stays usable.
					ab.Unload(false);
				}
			}

			// CreateComic runs only after all of the page's sprites, SEs and BGMs have been
			// attached.
			ComicList[i].CreateComic(this);
			ComicList[i].sc.IsLoad = true;
		}

		UnloadAB(false);
	}

	/// <summary>
	/// Same resolution as LoadStart_FromEditer but spread across frames. It yields whenever 16 ms
	/// have passed, and reports progress through LoadProgress or, if none is set, through the log.
	/// </summary>
	public IEnumerator _LoadStart() {
		yield return StartCoroutine(_OpenAB());
		InitAudioPlayer();

		float	t = Time.realtimeSinceStartup;
		int		i;

		for (i = 0; i < ComicList.Count; i++) {

			if (Mgr.mRailMgr.LoadProgress != null) {
				Mgr.mRailMgr.LoadProgress("LoadComicRes", i, ComicList.Count);
			} else {
				Debug.Log(i + "/" + ComicList.Count);
			}

			// Sets the scale for the sub progress bar. For example, 3 sprites, 2 SEs and 1 BGM
			// give 6 steps, shown as 0/6 through 5/6. A page with no assets never calls SetSub, so
			// the zero divisor is never used.
			int		sub_max = ComicList[i].sc.SpriteFileList.Count + ComicList[i].sc.SEFileList.Count + ComicList[i].sc.BGMFileList.Count;
			float	sub_index = 0.0f;

			for (int sp = 0; sp < ComicList[i].sc.SpriteFileList.Count; sp++) {
				Mgr.mLoadingBar.SetSub(sub_index / (float)sub_max, 0.1f);
				sub_index += 1.0f;
				Sprite to_sprite = SearchSprite(ComicList[i].sc.SpriteFileList[sp]);
				if (to_sprite != null) {
					ComicList[i].sc.SpriteList.Add(to_sprite);
				} else {
					for (int ab = 0; ab < ComicImageAB.Count; ab++) {
						to_sprite = Mgr.Loader.LoadSprite(ComicImageAB[ab], ComicList[i].sc.SpriteFileList[sp], FilterMode.Bilinear);
						if (to_sprite != null) {
							to_sprite.texture.wrapMode = TextureWrapMode.Clamp;
							to_sprite.name = ComicList[i].sc.SpriteFileList[sp];
							ComicList[i].sc.SpriteList.Add(to_sprite);
							MgrSpriteList.Add(to_sprite);
							break;
						}
						// This check runs inside the bundle loop. A sprite found only in the third
						// bundle therefore logs two errors before it is loaded.
						if (to_sprite == null) {
							Debug.LogError(ComicList[i].sc.SpriteFileList[sp] + " Null!!");
						}
						if (Time.realtimeSinceStartup - t >= 0.016f) {
							yield return null;
							t = Time.realtimeSinceStartup;
						}
					}
					if (Time.realtimeSinceStartup - t >= 0.016f) {
						yield return null;
						t = Time.realtimeSinceStartup;
					}
				}
			}

			for (int se = 0; se < ComicList[i].sc.SEFileList.Count; se++) {
				Mgr.mLoadingBar.SetSub(sub_index / (float)sub_max, 0.1f);
				sub_index += 1.0f;
				AudioClip ac = SearchSE(ComicList[i].sc.SEFileList[se]);
				if (ac != null) {
					ComicList[i].sc.SEList.Add(ac);
				} else {
					for (int a = 0; a < ComicSEAB.Count; a++) {
						// Null bundles are logged once per SE file that reaches this loop.
						if (ComicSEAB[a] == null) {
							Debug.LogError("AssetBundle Null!! " + ComicList[i].sc.SEFileList[se]);
							continue;
						}
						ac = Mgr.Loader.LoadAudioClip(ComicSEAB[a], ComicList[i].sc.SEFileList[se]);
						if (ac != null) {
							ac.name = ComicList[i].sc.SEFileList[se];
							ComicList[i].sc.SEList.Add(ac);
							MgrSEList.Add(ac);
							break;
						}
					}
					if (Time.realtimeSinceStartup - t >= 0.016f) {
						yield return null;
						t = Time.realtimeSinceStartup;
					}
				}
			}

			for (int bg = 0; bg < ComicList[i].sc.BGMFileList.Count; bg++) {
				Mgr.mLoadingBar.SetSub(sub_index / (float)sub_max, 0.1f);
				sub_index += 1.0f;
				BGM	bgm = SearchBGM(ComicList[i].sc.BGMFileList[bg]);
				if (bgm != null) {
					ComicList[i].sc.BGMList[bg].BGMData = bgm;
				} else {

					AssetBundle	ab = Mgr.Loader.GetAssetBundle("bgm/" + ComicList[i].sc.BGMFileList[bg].ToLower());
					if (ab != null) {

						bgm = new BGM();

						Mgr.Loader.LoadBGM(ab, bgm);
						// An intro/loop bundle has no sound table, so no title is kept for it.
						if (bgm.sound_table != null) {
							bgm.sound_table.Title = ComicList[i].sc.BGMFileList[bg];
						}
						ComicList[i].sc.BGMList[bg].BGMData = bgm;
						MgrBGMList.Add(bgm);

						ab.Unload(false);
					} else {
						Debug.LogError("bgm/" + ComicList[i].sc.BGMFileList[bg].ToLower() + " Null!!");
					}
					if (Time.realtimeSinceStartup - t >= 0.016f) {
						yield return null;
						t = Time.realtimeSinceStartup;
					}
				}
			}

			ComicList[i].CreateComic(this);
			ComicList[i].sc.IsLoad = true;
			if (Time.realtimeSinceStartup - t >= 0.016f) {
				yield return null;
				t = Time.realtimeSinceStartup;
			}
		}

		// _UnloadAB releases only the image and SE bundles. ComicAB is released at the end of
		// _LoadComicData.
		yield return StartCoroutine(_UnloadAB(false));
		yield return StartCoroutine(cGameMgr.Instance.FVTMgr.LoadFVT(FVTList));
	}

	/// <summary>
	/// Synchronous counterpart of _OpenComicAB. It also appends without clearing ComicAB.
	/// </summary>
	private void OpenComicAB() {

		for (int i = 0; i < ComicData_AssetList.Count; i++) {

			AssetBundle	ab = Mgr.Loader.GetAssetBundle(ComicData_AssetList[i]);
			ComicAB.Add(ab);
		}
	}

	private IEnumerator _OpenComicAB() {

		float	t = Time.realtimeSinceStartup;


		for (int i = 0; i < ComicData_AssetList.Count; i++) {

			AssetBundle	ab = Mgr.Loader.GetAssetBundle(ComicData_AssetList[i]);
			ComicAB.Add(ab);

			if (Time.realtimeSinceStartup - t >= 0.016f) {
				yield return null;
				t = Time.realtimeSinceStartup;
			}
		}
	}

	/// <summary>
	/// Logs through LogError on every call, even though nothing has failed.
	/// </summary>
	private void OpenAB() {

			Debug.LogError("OpenAB!!");

			ComicImageAB.Clear();
			ComicSEAB.Clear();

			for (int i = 0; i < ComicImage_AssetList.Count; i++) {

				AssetBundle	ab = Mgr.Loader.GetAssetBundle(ComicImage_AssetList[i]);
				ComicImageAB.Add(ab);
			}

			for (int i = 0; i < ComicSE_AssetList.Count; i++) {

				AssetBundle	ab = Mgr.Loader.GetAssetBundle(ComicSE_AssetList[i]);
				ComicSEAB.Add(ab);
			}
	}

	private IEnumerator _OpenAB() {

		float			t = Time.realtimeSinceStartup;
		int				i;

		ComicImageAB.Clear();
		ComicSEAB.Clear();

		for (i = 0; i < ComicImage_AssetList.Count; i++) {

			AssetBundle	ab = Mgr.Loader.GetAssetBundle(ComicImage_AssetList[i]);
			ComicImageAB.Add(ab);

			if (Time.realtimeSinceStartup - t >= 0.016f) {
				yield return null;
				t = Time.realtimeSinceStartup;
			}
		}

		for (i = 0; i < ComicSE_AssetList.Count; i++) {

			AssetBundle	ab = Mgr.Loader.GetAssetBundle(ComicSE_AssetList[i]);
			ComicSEAB.Add(ab);

			if (Time.realtimeSinceStartup - t >= 0.016f) {
				yield return null;
				t = Time.realtimeSinceStartup;
			}
		}
	}


	/// <summary>
	/// flg is passed to AssetBundle.Unload. true also destroys assets already loaded from the
	/// bundles, while false keeps them.
	/// </summary>
	private void UnloadAB(bool flg) {
		UnloadComicAB(flg);

		for (int i = 0; i < ComicImageAB.Count; i++) {
			if (ComicImageAB[i] != null) {
				ComicImageAB[i].Unload(flg);
			}
		}

		for (int i = 0; i < ComicSEAB.Count; i++) {
			if (ComicSEAB[i] != null) {
				ComicSEAB[i].Unload(flg);
			}
		}
	}

	private void UnloadComicAB(bool flg) {
		for (int i = 0; i < ComicAB.Count; i++) {
			if (ComicAB[i] != null) {
				ComicAB[i].Unload(flg);
			}
		}
	}

	private IEnumerator _UnloadComicAB(bool flg) {
		float	t = Time.realtimeSinceStartup;
		for (int i = 0; i < ComicAB.Count; i++) {
			if (ComicAB[i] != null) {
				ComicAB[i].Unload(flg);
			}
			if (Time.realtimeSinceStartup - t >= 0.016f) {
				yield return null;
				t = Time.realtimeSinceStartup;
			}
		}
	}

	private IEnumerator _UnloadAB(bool flg) {

		float			t = Time.realtimeSinceStartup;

		for (int i = 0; i < ComicImageAB.Count; i++) {

			if (ComicImageAB[i] != null) {
				ComicImageAB[i].Unload(flg);
			}

			if (Time.realtimeSinceStartup - t >= 0.016f) {
				yield return null;
				t = Time.realtimeSinceStartup;
			}
		}

		for (int i = 0; i < ComicSEAB.Count; i++) { 

			if (ComicSEAB[i] != null) {
				ComicSEAB[i].Unload(flg);
			}

			if (Time.realtimeSinceStartup - t >= 0.016f) {
				yield return null;
				t = Time.realtimeSinceStartup;
			}
		}
	}

		/// <summary>
		/// Each Init method empties its list and each Add appends. The lists are read by
		/// SetRailEvent and _LoadComicData, so they are filled before those run.
		/// </summary>
		public void InitStationData() {
			StationDataList.Clear();
		}

		public void AddStationData(StationData st) {
			StationDataList.Add(st);
		}		

		public void InitLoadComicData() {
			LoadComicList.Clear();
		}

		public void AddLoadComicData(event_data ev) {
			LoadComicList.Add(ev);
		}


		public void InitRainData() {
			RainList.Clear();
		}

		public void AddRainData(event_data ev) {
			RainList.Add(ev);
		}

		public void InitCPUData() {
			CpuDataList.Clear();
		}

		public void AddCPUData(cpu_data cp) {
			CpuDataList.Add(cp);
		}

		/// <summary>
		/// Only empties FVTList. It reads no comic data.
		/// </summary>
		public void LoadComicData() {
			FVTList.Clear();
		}

		/// <summary>
		/// Reads one comic file per event in LoadComicList into a new page. It reports progress per
		/// event and yields after 16 ms of work. ComicAB is opened at the start and unloaded at the
		/// end, while the files themselves are read directly from disk.
		/// </summary>
		public IEnumerator _LoadComicData() {

			FVTList.Clear();

			yield return StartCoroutine(_OpenComicAB());

			float	t = Time.realtimeSinceStartup;
			int		i;

			for (i = 0; i < LoadComicList.Count; i++) {

				if (Mgr.mRailMgr.LoadProgress != null) {
					Mgr.mRailMgr.LoadProgress("LoadComicData", i, LoadComicList.Count);
				} else {
					Debug.Log(i + "/" + LoadComicList.Count);
				}

				event_data	ev = LoadComicList[i];
				{
					// The number is zero-padded to four digits, so event 7 reads "comic0007.bin".
					// A missing file adds no page, which later leaves that event's checker without
					// a script line.
					byte[]	bin = SearchComicData_Direct("comic" + ev.event_no.ToString("D4") + ".bin");
					if (bin == null) {
						Debug.LogError("NotOpen comic" + ev.event_no.ToString("D4"));
					} else {
						if (!ReadComic(ev.event_no, "comic" + ev.event_no.ToString("D4"), bin)) {
							Debug.LogError("comic" + ev.event_no.ToString("D4") + " NotOpen!!");
						}
						if (Time.realtimeSinceStartup - t >= 0.016f) {
							yield return null;
							t = Time.realtimeSinceStartup;
						}
					}
				}
			}
			yield return StartCoroutine(_UnloadComicAB(false));
		}

	/// <summary>
	/// Returns the asset from the first bundle that contains the name, or null if no bundle does.
	/// </summary>
	private TextAsset SearchComicData(string file_name) {
		for (int i = 0; i < ComicAB.Count; i++) {
			if (ComicAB[i] != null && ComicAB[i].Contains(file_name)) {
				return Mgr.Loader.LoadTextAsset(ComicAB[i], file_name);
			}
		}
		return null;
	}

	/// <summary>
	/// Checks each data folder in order and reads from the first one that holds the file. Every
	/// folder checked before that one logs an error, even when a later folder has the file.
	/// </summary>
	private byte[] SearchComicData_Direct(string file_name) {
		for (int i = 0; i < ComicData_AssetList.Count; i++) {
			if (System.IO.File.Exists(Mgr.DataPath + ComicData_AssetList[i] + "/" + file_name)) {
				return Mgr.Loader.LoadByte_Direct(Mgr.DataPath + ComicData_AssetList[i] + "/" + file_name);
			} else {
				Debug.LogError(Mgr.DataPath + ComicData_AssetList[i] + "/" + file_name + " None");
			}
		}
		return null;
	}

	//指定したアセットバンドルからデータを読む
	public bool Open(string asset_name, int script_no) {

		// Create is a coroutine; it is run through here so the page prefab is there for ReadComic.
		if (!IsCreate) {
			IEnumerator	c = Create();
			while (c.MoveNext()) {
			}
		}

		// Same zero-padded naming as _LoadComicData, for example script 12 gives "comic0012". The
		// extension is passed separately below.
		string	s = "comic" + script_no.ToString("D4");

		byte[]	bin = Mgr.Loader.LoadByte(asset_name, s, ".bin");
		if (bin == null) {
			Debug.LogError(asset_name + s + " Null!!");
			return false;
		}

		return ReadComic(script_no, s, bin);
	}

	/// <summary>
	/// Adds the page to ComicList before parsing, so the page stays in the list even when LoadComic
	/// returns false. ScriptPagePrefab and ComicKomaTree must already exist.
	/// </summary>
	public bool ReadComic(int script_no, string file_name, byte[] bin) {

		ComicScript	sc = new ComicScript();

		sc.ScriptNo = script_no;

		ScriptLine	line = GameObject.Instantiate(ScriptPagePrefab).GetComponent<ScriptLine>();
		line.transform.parent = ComicKomaTree.transform;
		line.transform.localPosition = Vector3.zero;
		line.transform.localScale = Vector3.one;
		line.parent = this;
		line.gameObject.SetActive(true);
		line.name = file_name;

		line.sc = sc;
		ComicList.Add(line);

		ReadIndex = 0;

		return LoadComic(line.sc, bin);
	}

	/// <summary>
	/// Parses the file in a fixed order: a 16-byte ASCII tag, one byte that is not read, then
	/// images, sizes, SEs, BGMs and commands. Each reader starts where the previous one stopped, so
	/// the order must match the file.
	/// </summary>
	public bool LoadComic(ComicScript sc, byte[] bin) {
		if (!ChkHead(bin)) {
			return false;
		}
		// Byte 16 sits between the tag and the first section and is skipped without being read.
		ReadIndex = 17;

		ReadComicImg(sc, bin);
		ReadComicSize(sc, bin);
		ReadSE(sc, bin);
		ReadBGM(sc, bin);

		ReadComicData(sc, bin);

		return true;
	}

	private bool ChkHead(byte[] bin) {
		// Encoding.GetString throws if the array holds fewer than 16 bytes, so a truncated file
		// never reaches the compare.
		string	head = System.Text.Encoding.ASCII.GetString(bin, 0, 16);
		if (string.Compare(head, "DEND_COMICSCRIPT") != 0) {
			Debug.LogError("Head!!" + head);
			return false;
		}
		return true;
	}

	//使っている画像のファイル名準備
	private void ReadComicImg(ComicScript sc, byte[] bin) {
		byte	file_name_size;

		byte	imgcnt = bin[ReadIndex];
		sc.ImgCnt = imgcnt;
		ReadIndex++;
		for (int i = 0; i < sc.ImgCnt; i++) {
			file_name_size = bin[ReadIndex];
			ReadIndex++;
			string	n = System.Text.Encoding.ASCII.GetString(bin, ReadIndex, file_name_size);
			n = n.Replace(".png","");
			sc.SpriteFileList.Add(n);
			ReadIndex += file_name_size;
		}
	}

	//予定サイズを算出しているが、誤差のほうが大きく、意味はないので
	//単に読み飛ばしているだけ
	private void ReadComicSize(ComicScript sc, byte[] bin) {
		byte	file_name_size;
		float	x;

		byte	size = bin[ReadIndex];
		ReadIndex++;
		for (int i = 0; i < size; i++) {
			file_name_size = bin[ReadIndex];
			ReadIndex++;
			x = System.BitConverter.ToSingle(bin, ReadIndex);
			if (x != -1.0f) {
				Debug.LogError("!! Size!!");
			}
			ReadIndex += 4;
			x = System.BitConverter.ToSingle(bin, ReadIndex);
			if (x != -1.0f) {
				Debug.LogError("!! Size!!");
			}
			ReadIndex += 4;
			x = System.BitConverter.ToSingle(bin, ReadIndex);
			if (x != -1.0f) {
				Debug.LogError("!! Size!!");
			}
			ReadIndex += 4;
			x = System.BitConverter.ToSingle(bin, ReadIndex);
			if (x != -1.0f) {
				Debug.LogError("!! Size!!");
			}
			ReadIndex += 4;
		}
	}

	//使っているSEのファイル名準備
	private void ReadSE(ComicScript sc, byte[] bin) {
		byte	file_name_size;

		byte	se_cnt = bin[ReadIndex];
		ReadIndex++;

		sc.SECnt = se_cnt;
		for (int i = 0; i < sc.SECnt; i++) {
			file_name_size = bin[ReadIndex];
			ReadIndex++;
			string	n = System.Text.Encoding.ASCII.GetString(bin, ReadIndex, file_name_size);
			n = n.Replace(".ogg","");
			sc.SEFileList.Add(n);
			ReadIndex += file_name_size;
			ReadIndex++;	//voice
		}
	}

	//使っているBGMのファイル名準備
	private void ReadBGM(ComicScript sc, byte[] bin) {
		byte	file_name_size;

		byte	bgm_cnt = bin[ReadIndex];
		ReadIndex++;

		sc.BGMCnt = bgm_cnt;
		for (int i = 0; i < sc.BGMCnt; i++) {
			file_name_size = bin[ReadIndex];
			ReadIndex++;
			string	n = System.Text.Encoding.ASCII.GetString(bin, ReadIndex, file_name_size);
			n = n.Replace(".ogg", "");
			sc.BGMFileList.Add(n);
			ReadIndex += file_name_size;

			ScriptBGM	sbgm = new ScriptBGM();
			// Create must run first, because the lines below write through BGMData.sound_table.
			sbgm.Create();

			sbgm.IsLoop = bin[ReadIndex] > 0;
			ReadIndex++;

			sbgm.BGMData.sound_table.StartTime = System.BitConverter.ToSingle(bin, ReadIndex);
			ReadIndex += 4;
			sbgm.BGMData.sound_table.LoopTime = System.BitConverter.ToSingle(bin, ReadIndex);
			ReadIndex += 4;
			sbgm.BGMData.sound_table.EndTime = -1.0f;
			sc.BGMList.Add(sbgm);
		}
	}

	//漫画データの読み込み
	private void ReadComicData(ComicScript sc, byte[] bin) {
		// This byte is read and not used further; reading it only moves the cursor.
		byte	con_cnt = bin[ReadIndex];
		ReadIndex++;

		// The command count takes two bytes in the stream, read as one 16-bit value.
		short	cmd_cnt = System.BitConverter.ToInt16(bin, ReadIndex);
		ReadIndex += 2;
		// Sizes the page's command storage so that SetScriptCmd can fill slot i for each command
		// read below.
		sc.CreateCmd((int)cmd_cnt);
		short		cmd_no;
		byte		script_cnt;
		for (int i = 0; i < cmd_cnt; i++) {
			cmd_no = System.BitConverter.ToInt16(bin, ReadIndex);
			ReadIndex += 2;
			script_cnt = bin[ReadIndex];
			// A count of 16 or more is logged and read as 16, so at most 16 floats (64 bytes) are
			// taken for one command.
			if (script_cnt >= 16) {
				Debug.LogError("ScriptCnt Err!!");
				script_cnt = 16;
			}

			float[]		data = new float[script_cnt];
			string[]	s_data = null;

			ReadIndex++;
			for (int j = 0; j < script_cnt; j++) {
				data[j] = System.BitConverter.ToSingle(bin, ReadIndex);
				ReadIndex += 4;
			}
			// Commands 50 and 54 raise KomaCnt to the highest first value plus one. For example,
			// values 0, 4 and 2 leave KomaCnt at 5.
			if (cmd_no == 50) {
				if (sc.KomaCnt < (int)(data[0] + 1)) {
					sc.KomaCnt = (int)(data[0] + 1);
				}
			} else if (cmd_no == 51) {
			} else if (cmd_no == 193) {
				// Command 193 also carries its first value as text, so 3.0f is stored as "3".
				s_data = new string[1];
				s_data[0] = data[0].ToString();
			} else if (cmd_no == 54) {
				if (sc.KomaCnt < (int)(data[0] + 1)) {
					sc.KomaCnt = (int)(data[0] + 1);
				}
			} else if (cmd_no == 252 || cmd_no == 68) {	//FVT
				// The FVT id is truncated to int and gathered across all comics until FVTList is
				// cleared again.
				FVTList.Add((int)data[0]);
			}

			sc.SetScriptCmd(i, cmd_no, script_cnt, data, s_data);
		}
	}

		/// <summary>
		/// Marks every player as free without stopping any sound that is still playing.
		/// </summary>
		private void InitAudioPlayer() {
			for (int i = 0; i < mAudioPlayerList.Count; i++) {
				mAudioPlayerList[i].AudioGroup = -1;
				mAudioPlayerList[i].AudioNo = -1;
			}
		}

		/// <summary>
		/// Returns the first player with a negative group or number. If every player is busy, it
		/// logs and returns null.
		/// </summary>
		private AudioPlayer SearchAudioPlayer() {
			for (int i = 0; i < mAudioPlayerList.Count; i++) {
				if (	mAudioPlayerList[i].AudioGroup < 0
				||		mAudioPlayerList[i].AudioNo < 0
				) {
					return mAudioPlayerList[i];
				}
			}
			Debug.LogError("SearchAudioPlayer Err!!");
			return null;
		}


		/// <summary>
		/// Exact match on both group and number. A slot freed by UpdateScript or StopSE no longer
		/// matches, so the lookup logs an error and returns null.
		/// </summary>
		private AudioPlayer SearchAudioPlayer(int audio_group, int se_no) {
			for (int i = 0; i < mAudioPlayerList.Count; i++) {
				if (	mAudioPlayerList[i].AudioGroup == audio_group
				&&		mAudioPlayerList[i].AudioNo == se_no
				) {
					return mAudioPlayerList[i];
				}
			}
			Debug.LogError("SearchAudioPlayer Err!!");
			return null;
		}

	//漫画で使用するSE
	//音量の調整無し
	public void PlaySE(int audio_group, int se_no, AudioClip se) {
		// When no player is free, the sound is dropped without playing. PlayOneShot uses the
		// source's current volume unchanged.
		AudioPlayer	a = SearchAudioPlayer();
		if (a != null) {
			a.AudioGroup = audio_group;
			a.AudioNo = se_no;
			a.Player.PlayOneShot(se);
		}
	}

	public void StopSE(int audio_group, int se_no) {
		AudioPlayer	a = SearchAudioPlayer(audio_group, se_no);
		if (a != null) {
			a.Player.Stop();
			a.AudioGroup = -1;
			a.AudioNo = -1;
		}
	}

	/// <summary>
	/// ap is null when no player holds this group and number. That includes an SE already freed by
	/// UpdateScript after it finished, in which case false is returned after the error log.
	/// </summary>
	public bool IsSEPlay(int audio_group, int se_no, out AudioPlayer ap) {
		ap = SearchAudioPlayer(audio_group, se_no);
		if (ap != null) {
			return ap.Player.isPlaying;
		}
		return false;
	}

	/// <summary>
	/// Stops every pooled source and marks it free, including sounds not started by PlaySE.
	/// </summary>
	public void StopAllSE() {
		for (int i = 0; i < mAudioPlayerList.Count; i++) {
			mAudioPlayerList[i].Player.Stop();
			mAudioPlayerList[i].AudioGroup = -1;
			mAudioPlayerList[i].AudioNo = -1;
		}
	}

	//漫画で使用するBGM


	public void PlayComicBGM(int bgm_no, BGM bgm, bool is_loop, float vol) {
		// The comic BGM calls pass straight through to Mgr, with bgm_no selecting the channel
		// there.
		Mgr.PlayBGM(bgm_no, bgm, is_loop, vol);
	}

	public void ChangeBGMVol(int bgm_no, float to, float t) {
		Mgr.ChangeBGMVol(bgm_no, to, t);
	}

	public bool IsBGMPlay(int bgm_no) {
		return	Mgr.IsBGMPlay(bgm_no);
	}

	public void StopComicBGM(int bgm_no, float fade_time) {
		Mgr.StopBGM(bgm_no, fade_time);
	}

	public void UpdateCam(Camera cam) {
		mScriptEngine.UpdateCam(cam);
	}
}
