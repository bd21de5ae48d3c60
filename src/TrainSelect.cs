/*
 * Builds and runs a train selection screen. A tab-separated table from the "select_icon" asset
 * bundle gives one entry per train, with model, icon, character and image names. Icon textures go
 * into TexList, keyed by table row, and a fallback texture is used for entries that are open but
 * not in use. CreateTrainIcon then lays out one IconRot per open entry, in rows of up to nine, and
 * one SelectTrain per open entry under a 1P SelectTrainMgr, which it clones for 2P. Once IsCreate
 * is set, Update raycasts from the mouse into the icons, shows the matching 1P train and slides
 * both train anchors along z through cInter. The table and TexList must be filled (by
 * CreateTrainSelect or LoadComp) before CreateTrainIcon runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// One parsed row of the select_list table. Fields are filled in column order by LoadTrainList.
/// </summary>
public class TrainIconList{
	public string			mdl_name;
	public string			icon;
	public string			chara_name;
	public string			image1P_name;
	public string			image2P_name;
}

public class TrainSelect : ClassBase {

	public GameObject		TrainIconTree;
	public GameObject		TrainIconPrefab;
	/// <summary>
	/// One entry per table row. The row index is the train number passed to IsOpenTrain and
	/// IsUseTrain.
	/// </summary>
	public TrainIconList[]	mTrainIconList;
	public CharaSelChara[]	mCharaSelChara;
	bool					IsCreate = false;
	Ray						mRay;
	RaycastHit				mHitInfo;
	/// <summary>
	/// Index into IconList and TrainSelectList[0].TrainList, which both grow by one per open entry
	/// in the same order. It is not an index into mTrainIconList. Update resets it to -1 when no
	/// icon is hit.
	/// </summary>
	public int				RayHitIndex;
	public List<IconRot>	IconList = new List<IconRot>();
	/// <summary>
	/// Last 1P index shown, so Show1P can deactivate that train before activating the new one; -1
	/// means none yet.
	/// </summary>
	int						OldRayHitIndex = -1;
	public Transform[]		CharaPos;
	public Transform[]		TrainPos;
	[Button("Show1P", "1P車両")]public int	show_1P;
	[Button("Show2P", "2P車両")]public int	show_2P;
	TextAsset				select_list_t;
	/// <summary>
	/// [0] is the 1P manager and [1] is its clone for 2P; both are added by CreateTrainIcon.
	/// </summary>
	public List<SelectTrainMgr>	TrainSelectList = new List<SelectTrainMgr>();
	/// <summary>
	/// Used directly as an index into the 2P TrainList, so it must stay below that list's count.
	/// </summary>
	public int				Train2PNo = 1;

	IndexTex				hatena_tex;
	public bool				IsActive = false;

	public cInter			TrainPosZ_1P = new cInter();
	public cInter			TrainPosZ_2P = new cInter();
	Vector3					train_z1P = Vector3.zero;
	Vector3					train_z2P = Vector3.zero;
	/// <summary>
	/// Pairs each loaded icon texture with its mTrainIconList row, so lookups go by row number and
	/// not by list position.
	/// </summary>
	List<IndexTex>			TexList = new List<IndexTex>();

	public List<FlashObject>	train_flash = new List<FlashObject>();

	public	void Init()
	{
		for( int i=0;i< IconList.Count;i++)
		{
			IconList[i].HideNow();
		}
	}

	public	void Show1P()
	{
		// Restarts the 1P slide; Update copies the interpolated value into TrainPos[0].z until
		// IsStop reports true.
		TrainPosZ_1P.Set(cInter.eInter.eAddSub, -14, 8, 1.0f);

		// The old index can be -1 or out of range before anything was shown, so both ends are
		// checked before touching the list.
		if( OldRayHitIndex >= 0 &&
			OldRayHitIndex < TrainSelectList[0].TrainList.Count)
		{
			TrainSelectList[0].TrainList[OldRayHitIndex].gameObject.SetActive(false);
		}
		if( RayHitIndex >= 0 &&
			RayHitIndex < TrainSelectList[0].TrainList.Count)
		{
			TrainSelectList[0].TrainList[RayHitIndex].gameObject.SetActive(true);
		}
	}
	public	void Show2P()
	{
		TrainPosZ_2P.Set(cInter.eInter.eAddSub, -14, 8, 1.0f);

		// Train2PNo is not range-checked here, unlike the 1P path.
		TrainSelectList[1].TrainList[Train2PNo].gameObject.SetActive(true);
	}

	public	void Hide1P()
	{
		TrainPosZ_1P.Set(cInter.eInter.eAddSub, -14, 0.5f);
	}
	public	void Hide2P()
	{
		TrainPosZ_2P.Set(cInter.eInter.eAddSub, -14, 0.5f);
	}

	/// <summary>
	/// Completion handler for an asynchronous bundle load. The table must be parsed first, because
	/// icon asset names are matched against mTrainIconList[j].icon. The loop reads the first 32
	/// rows, so the table must hold at least 32.
	/// </summary>
	void	LoadComp(AssetBundleRequest req)
	{
		for( int i=0;i<req.allAssets.Length;i++)
		{
			if( req.allAssets[i].name == "select_list")
			{
				select_list_t = req.allAssets[i] as TextAsset;
				break;
			}
		}

		LoadTrainList();

		// Cleared first so that only the first ICON_HATENA asset becomes the fallback; any later
		// one falls into the else branch and is matched against icon names.
		hatena_tex = null;
		for( int i=0;i<req.allAssets.Length;i++)
		{
			if( req.allAssets[i].name == "ICON_HATENA" &&
				hatena_tex == null)
			{
				hatena_tex = new IndexTex( -1, Mgr.Loader.LoadTex(req.allAssets[i] as TextAsset, FilterMode.Bilinear));
			}
			else
			{
				for( int j=0;j<32;j++)
				{
					if( req.allAssets[i].name == mTrainIconList[j].icon )
					{
						TexList.Add( new IndexTex( j, Mgr.Loader.LoadTex(req.allAssets[i] as TextAsset, FilterMode.Bilinear)));
						break;
					}
				}
			}
		}

	}

	/// <summary>
	/// Synchronous counterpart of LoadComp: it loads the table, the fallback icon and 32 row icons,
	/// waits for CreateTrainIcon, then hides every icon through Init.
	/// </summary>
	public IEnumerator	CreateTrainSelect()
	{
		AssetBundle ab = Mgr.Loader.GetAssetBundle("select_icon");
		select_list_t = Mgr.Loader.LoadTextAsset(ab, "select_list");
		LoadTrainList();

		hatena_tex = new IndexTex( -1, Mgr.Loader.LoadTex(ab, "ICON_HATENA", FilterMode.Bilinear));
		for( int j=0;j<32;j++)
		{
			TexList.Add( new IndexTex( j, Mgr.Loader.LoadTex(ab, mTrainIconList[j].icon, FilterMode.Bilinear)));
		}

		// Unload(false) drops the bundle but keeps the already loaded assets usable.
		ab.Unload(false);

		yield return StartCoroutine(CreateTrainIcon());

		Init();
	}

	/// <summary>
	/// Selects icon no for player 0 and shows its train; OldRayHitIndex is updated after Show1P so
	/// the previous train is the one switched off.
	/// </summary>
	public	void Show1P(int no)
	{
		RayHitIndex = no;

		IconList[no].Select(0);

		Show1P();
		OldRayHitIndex = no;
	}
	public	void Show2P(int no)
	{
		// Hides the currently shown 2P train before switching, so only one 2P train is active at a
		// time.
		TrainSelectList[1].TrainList[Train2PNo].gameObject.SetActive(false);
		Train2PNo = no;

		IconList[no].Select(1);

		Show2P();
	}

	public	void Show()
	{
		IsActive = true;
		for( int i=0;i< IconList.Count;i++)
		{
			IconList[i].Show();
		}
	}
	public	void Hide()
	{
		IsActive = false;
		for( int i=0;i< IconList.Count;i++)
		{
			IconList[i].Hide();
		}
	}

	/// <summary>
	/// Each line is split on newline and tab, with empty pieces dropped, so at least four fields
	/// are required. If the fifth is missing, the 2P image reuses the 1P one; for example,
	/// "mdlA\ticonA\tcharaA\timgA" gives image2P_name "imgA".
	/// </summary>
	public void LoadTrainList()
	{
		string[]	read_txts = Mgr.ReadTblLine( select_list_t);

		mTrainIconList = new TrainIconList[read_txts.Length];

		string[]	splt = new string[]{"\n", "\t"};

		for( int i=0;i<read_txts.Length;i++)
		{
			string[]	words = read_txts[i].Split(splt, System.StringSplitOptions.RemoveEmptyEntries);

			mTrainIconList[i] = new TrainIconList();

			mTrainIconList[i].mdl_name = words[0];
			mTrainIconList[i].icon = words[1];
			mTrainIconList[i].chara_name = words[2];
			mTrainIconList[i].image1P_name = words[3];
			if( words.Length > 4)
			{
				mTrainIconList[i].image2P_name = words[4];
			}
			else
			{
				mTrainIconList[i].image2P_name = mTrainIconList[i].image1P_name;
			}
		}
	}

	// Update is called once per frame
	public void Update () {

		// Does nothing until CreateTrainIcon has finished and set IsCreate.
		if( Mgr == null || !Mgr.IsInit || !IsCreate)
		{
			return;
		}

		// Reset each frame; with no hit it stays -1, the block below is skipped and the current
		// selection is kept.
		RayHitIndex = -1;

		mRay = (Mgr.mMainCamera.ThisCam.ScreenPointToRay( Input.mousePosition));

		{
			for( int i=0;i< IconList.Count;i++)
			{
				// The first icon whose box is hit within 100 units wins, in IconList order.
				if( IconList[i].mBox.Raycast( mRay, out mHitInfo, 100.0f))
				{
					RayHitIndex = i;
					IconList[i].Select(0);
					break;
				}
			}

			if( RayHitIndex >= 0)
			{
				// Clears the 1P highlight from every other icon, so only the hovered one stays
				// selected.
				for( int i=0;i< IconList.Count;i++)
				{
					if( i == RayHitIndex)
					{
						continue;
					}
					if( IconList[i].Select1P)
					{
						IconList[i].Select(0, false);
					}
				}

				// The sound and the train swap happen only when the hovered icon changes, not on
				// every frame while it is hovered.
				if( OldRayHitIndex != RayHitIndex)
				{
					Mgr.PlaySelectSE();
					Show1P();
				}
				OldRayHitIndex = RayHitIndex;
			}
		}

		// Slides each anchor only while its interpolator runs; x and y stay at zero because
		// train_z1P and train_z2P only ever change in z.
		if( !TrainPosZ_1P.IsStop())
		{
			TrainPosZ_1P.UpDate(cGameMgr.Instance.MgrUpdate);

			train_z1P.z = TrainPosZ_1P.Get();

			TrainPos[0].localPosition = train_z1P;
		}
		if( !TrainPosZ_2P.IsStop())
		{
			TrainPosZ_2P.UpDate(cGameMgr.Instance.MgrUpdate);

			train_z2P.z = TrainPosZ_2P.Get();

			TrainPos[1].localPosition = train_z2P;
		}
	}

	/// <summary>
	/// The fixed OpenTrain and UseTrain calls set save-data flags before counting, so the layout
	/// reflects them.
	/// </summary>
	public	IEnumerator CreateTrainIcon()
	{
		Mgr.mSaveData.OpenTrain( 1);
		Mgr.mSaveData.OpenTrain( 2);
		Mgr.mSaveData.OpenTrain( 3);
		Mgr.mSaveData.OpenTrain( 5);
		Mgr.mSaveData.OpenTrain( 6);
		Mgr.mSaveData.OpenTrain( 7);
		Mgr.mSaveData.OpenTrain( 8);
		Mgr.mSaveData.OpenTrain( 9);

		Mgr.mSaveData.UseTrain( 10);
		Mgr.mSaveData.UseTrain( 11);
		Mgr.mSaveData.UseTrain( 12);
		Mgr.mSaveData.UseTrain( 13);
		Mgr.mSaveData.UseTrain( 14);
		Mgr.mSaveData.UseTrain( 15);
		Mgr.mSaveData.UseTrain( 16);
		Mgr.mSaveData.UseTrain( 17);
		Mgr.mSaveData.UseTrain( 18);
		Mgr.mSaveData.UseTrain( 19);
		Mgr.mSaveData.UseTrain( 20);
		Mgr.mSaveData.UseTrain( 21);
		Mgr.mSaveData.UseTrain( 22);
		Mgr.mSaveData.UseTrain( 23);
		Mgr.mSaveData.UseTrain( 24);
		Mgr.mSaveData.UseTrain( 25);
		Mgr.mSaveData.UseTrain( 26);
		Mgr.mSaveData.UseTrain( 27);
		Mgr.mSaveData.UseTrain( 28);
		Mgr.mSaveData.UseTrain( 29);
		Mgr.mSaveData.UseTrain( 30);
		Mgr.mSaveData.UseTrain( 31);

		// With no open train it logs an error and exits; IsCreate stays false and Update stays
		// idle.
		int	cnt = Mgr.mSaveData.GetOpenTrainCnt();

		if( cnt <= 0)
		{
			Debug.LogError("CreateTrainIcon Err!!");
			yield break;
		}

		// Start of a roughly 16 ms work budget; once it is exceeded, the coroutine yields a frame
		// and restarts the timer.
		float time = Time.realtimeSinceStartup;

		int max_line = 9;

		int	one_line_box_cnt = cnt;
		if( one_line_box_cnt > max_line)
		{
			one_line_box_cnt = max_line;
		}

		float offset = 1.6f;
		float offset_z = 1.6f;
		// Centres the first row at 1.6 spacing. With 9 icons, 9/2 is 4 in integer division, so
		// left_pos is -6.4 and the icons run from -6.4 to 6.4. With 4 icons, left_pos is -3.2+0.8
		// = -2.4, giving -2.4, -0.8, 0.8 and 2.4.
		float left_pos = -offset * (one_line_box_cnt/2);
		if( (one_line_box_cnt % 2) == 0)
		{
			left_pos += offset * 0.5f;
		}

		TrainIconPrefab = Mgr.CreateObject("Prefab/IconBox");
		TrainIconPrefab.transform.parent = transform;

		SelectTrain	ts = Mgr.CreateObject("Prefab/SelectTrain").GetComponent<SelectTrain>();
		ts.transform.parent = transform;

		SelectTrainMgr	tmgr = Mgr.CreateObject("Prefab/SelectTrainMgr").GetComponent<SelectTrainMgr>();
		tmgr.transform.parent = TrainPos[0];
		tmgr.transform.localPosition = Vector3.zero;
		tmgr.transform.localRotation = Quaternion.Euler( 0, 0, 0);
		TrainSelectList.Add(tmgr);

		if( Time.realtimeSinceStartup - time >= 0.016f)
		{
			yield return null;
			time = Time.realtimeSinceStartup;
		}

		int	index = 0;
		int	line_index = 0;
		// Integer division sets the starting depth; with 20 open trains, pos_z starts at
		// -(20/10)*0.5 = -1.0, and each full row adds 1.6.
		float	pos_z = -(cnt / (max_line+1)) * 0.5f;

		for( int i=0;i< mTrainIconList.Length;i++)
		{
			// Closed rows get neither an icon nor a train, which keeps IconList and TrainList
			// aligned with each other.
			if( !Mgr.mSaveData.IsOpenTrain(i))
			{
				continue;
			}
			IconRot ir = GameObject.Instantiate( TrainIconPrefab).GetComponent<IconRot>();
			{
				Texture2D	tex = null;
				// In-use trains look up their row's texture in TexList, and tex stays null if none
				// matches; open but unused trains show the fallback texture.
				if( Mgr.mSaveData.IsUseTrain(i))
				{
					for( int j=0;j<TexList.Count;j++)
					{
						if( TexList[j].index == i)
						{
							tex = TexList[j].tex;
							break;
						}
					}
				}
				else
				{
					tex = hatena_tex.tex;
				}
				
				for( int j=0;j<ir.Img.Length;j++)
				{
					ir.Img[j].material.SetTexture( Define.Shader_EmissionMap, tex);
				}
			}

			ir.transform.parent = TrainIconTree.transform;
			ir.transform.localPosition = new Vector3( left_pos + line_index * offset, 0, pos_z);
			IconList.Add(ir);

			index++;
			line_index++;
			if( line_index >= one_line_box_cnt)
			{
				line_index = 0;
				pos_z += offset_z;
				// Re-centres the last, partial row. With 11 open trains, after nine icons 2
				// remain, so left_pos becomes -1.6+0.8 = -0.8.
				if( ( cnt - index) < one_line_box_cnt)
				{
					int	less_cnt = cnt - index;
					left_pos = -offset * (less_cnt/2);
					if( (less_cnt % 2) == 0)
					{
						left_pos += offset * 0.5f;
					}
				}
			}

			// Clones the SelectTrain template and names it with the row's model name.
			SelectTrain p = Instantiate( ts);
			p.name = mTrainIconList[i].mdl_name;

			p.transform.parent = tmgr.transform;
			p.transform.localPosition = Vector3.zero;
			p.transform.localRotation = Quaternion.Euler( 0, 0, 0);

			yield return StartCoroutine(Mgr.CreateMenuTrain("H2000", p));

			p.gameObject.SetActive(false);

			// Trains that are open but not in use are moved to the BlindScene layer.
			if( !Mgr.mSaveData.IsUseTrain(i))
			{
				p.Body.ChangeLayer( LayerMask.NameToLayer("BlindScene"));
			}

			TrainSelectList[0].TrainList.Add(p);

			if( Time.realtimeSinceStartup - time > 0.016f)
			{
				yield return null;
				time = Time.realtimeSinceStartup;
			}
		}

		// The 2P manager is a clone of the filled 1P manager, so its TrainList has the same order
		// and indices.
		SelectTrainMgr	tmgr2P = GameObject.Instantiate<SelectTrainMgr>( TrainSelectList[0]);

		tmgr2P.transform.parent = TrainPos[1];
		tmgr2P.transform.localPosition = Vector3.zero;
		tmgr2P.transform.localRotation = Quaternion.Euler( 0, 0, 0);
		TrainSelectList.Add(tmgr2P);

		for( int i=0;i<TrainSelectList.Count;i++)
		{
			for( int j=0;j<TrainSelectList[i].TrainList.Count;j++)
			{
				// Gathers the flash objects of every train in both lists into train_flash.
				train_flash.AddRange(TrainSelectList[i].TrainList[j].Body.mTrainBodyData.mFlashObject);
			}
		}

		// The templates are destroyed only after every clone has been made.
		GameObject.Destroy(TrainIconPrefab.gameObject);
		GameObject.Destroy(ts.gameObject);

		yield return null;

		// Set last, which enables Update's raycasting.
		IsCreate = true;

		yield break;
	}

	/// <summary>
	/// Hides the icons and slides both train anchors out.
	/// </summary>
	public	void	OnReturn()
	{
		Hide();
		Hide1P();
		Hide2P();
	}

}
