/*
 * Builds, links and maintains the stage's track from the stage table's rows. CreateStage resets
 * the numbered block parents, then a coroutine creates one Rail per row through the model manager,
 * initializes every rail (placement, lengths, path nodes, priorities), renames them, sets comic
 * events, pairs broken rails and finally passes control to the ambient manager, whose completion
 * fires CreateComp. A rail's index in RailList is used as its row index in
 * Mgr.mStageTblMgr.RailList, so both lists have to stay aligned. Long loops run as coroutines that
 * yield after a time slice and report through LoadProgress.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//レール管理クラス
public class RailMgr : ClassBase {

 	/// <summary>
 	/// RailLineChk turns this on only while it works, moves it to each new part's node 0 with
 	/// radius 2.5 so linecasts along the previous rail's segments can hit it, and turns it off
 	/// again at the end.
 	/// </summary>
 	public SphereCollider sCollider;		//決定に使用するコライダー

 	/// <summary>
 	/// The position in this list is the rail number that PrevRailIndex, RailPriList and the stage
 	/// table rows refer to; entries can be null and most loops skip them.
 	/// </summary>
 	public List<Rail> RailList;			//レールリスト

	/// <summary>
	/// Filled by RecreateBlockList with BlockTree's children Block00, Block01… in number order; a
	/// rail's BlockNo indexes this list.
	/// </summary>
	public List<GameObject> BlockList = new List<GameObject>();

	public Transform BlockTree;
 	
 	public RailBlockMgr mRailBlockMgr;
 	
 	public AmbMgr mAmbMgr;
 	public MdlMgr mMdlMgr;
 	
 	public SpriteMgr mKoukoku1x1;
 	public SpriteMgr mKoukoku2x1;

 	[Button("__Init", "初期化")]public int _init;
 	
 	public TrainOrg []mTrainOrg;
 	
 	/// <summary>
 	/// Clears models, ambient objects and rails, then rescans the emptied blocks.
 	/// </summary>
 	void __Init(){
 		mMdlMgr.DeleteMdlList();
 		mAmbMgr.DeleteAmbList();
 		DeleteRailList();
 		RecreateBlockList();
 	}

 	public void Remove(){
		__Init();
 	}
 	
 	//レール番号からRailを返す
	public Rail GetRail( int index ){
		// An out-of-range index gives null instead of throwing; NullRailRec uses this to test
		// whether a rail was built.
		if(	index >= 0 && index < RailList.Count
		)	return RailList[index];
		else return null;
	}
	
	/// <summary>
	/// False during _Init's first pass: while false, Init redoes every rail's direction and InitPos
	/// starts no PrevRailPosUpdate. It becomes true before lengths and path nodes are computed.
	/// </summary>
	public bool AllInit = false;

	//読み込み時のみ使用
	//距離の算出(全体、:不可視の場合は何もしない)
	public void _MathLengthAll(){
		StartCoroutine(MathLengthAll());
	}
	/// <summary>
	/// Null and ShowFlg_OFF rails are skipped; the RailMgr back-reference is set before MathLength,
	/// and a failed length is only logged, so the loop goes on.
	/// </summary>
	IEnumerator MathLengthAll() {
	 	Mgr.mLoadingBar.Hide();
		float rt = Time.realtimeSinceStartup;
		for( int i = 0; i < RailList.Count; i ++ ){
			if(LoadProgress!=null){
				LoadProgress("MathLengthAll",i,RailList.Count);
			} else {
				Debug.Log("MathLengthAll:"+i+"/"+RailList.Count);
			}
			if(RailList[i]==null)continue;
			if(RailList[i].mRailFlg.ChkFlg( (int)Rail.RailFlg.ShowFlg_OFF ) )continue;
			RailList[i].RailMgr = this;
			//経路長
   			if( !RailList[i].MathLength() ) Debug.LogError("Rail:"+i+"Length Err!!");
   			// Yields once 0.016 s have passed since the last yield, so the loading bar can repaint.
   			if(Time.realtimeSinceStartup-rt >= 0.016f){
   				yield return null;
   				rt = Time.realtimeSinceStartup;
   			}
	   }
	}
	
	/// <summary>
	/// Same pass as MathLengthAll but without yielding, so every length is done when it returns.
	/// </summary>
	public void __MathLengthAll(){
		for( int i = 0; i < RailList.Count; i ++ ){
			if(LoadProgress!=null){
				LoadProgress("MathLengthAll",i,RailList.Count);
			} else {
				Debug.Log("MathLengthAll:"+i+"/"+RailList.Count);
			}
			if(RailList[i]==null)continue;
			if(RailList[i].mRailFlg.ChkFlg( (int)Rail.RailFlg.ShowFlg_OFF ) )continue;
			RailList[i].RailMgr = this;
			//経路長
   			if( !RailList[i].MathLength() ) Debug.LogError("Rail:"+i+"Length Err!!");
	   }
	}

	//パスノード再設定
	public void _UpdateAll(){
		StartCoroutine(UpdateAll());
	}
	/// <summary>
	/// Sets up every visible rail, then applies the table's RailPriList: each entry makes its rail
	/// reorder its next rails by pri_rail_index through NextSort. Sorting comes after all rails are
	/// updated; entries whose rail_index lies outside RailList are logged and skipped.
	/// UpdateComp(true) fires at the end.
	/// </summary>
	IEnumerator UpdateAll() {
	 	Mgr.mLoadingBar.Hide();
		float rt = Time.realtimeSinceStartup;
		for( int i = 0; i < RailList.Count; i ++ ){
			if(LoadProgress!=null){
				LoadProgress("UpdateAll",i,RailList.Count);
			} else {
				Debug.Log("UpdateAll:"+i+"/"+RailList.Count);
			}
			if(RailList[i]==null)continue;
			if(RailList[i].mRailFlg.ChkFlg( (int)Rail.RailFlg.ShowFlg_OFF ) )continue;
   			UpdateRail(i);
   			// Yields once 0.1 s have passed since the last yield.
   			if(Time.realtimeSinceStartup-rt >= 0.1f){
   				yield return null;
   				rt = Time.realtimeSinceStartup;
   			}
	   }
	   for( int i = 0; i < Mgr.mStageTblMgr.RailPriList.Length; i++ ){
	   		if(	Mgr.mStageTblMgr.RailPriList[i].rail_index < 0 ||
	   			Mgr.mStageTblMgr.RailPriList[i].rail_index >= RailList.Count
	   		){
		   		Debug.LogError("RailPri Err!!");continue;
	   		}
	   		RailList[Mgr.mStageTblMgr.RailPriList[i].rail_index].NextSort( Mgr.mStageTblMgr.RailPriList[i].pri_rail_index );
	   }
	     Mgr.mLoadingBar.Hide();
    	if(UpdateComp!=null){
    		UpdateComp(true);
		}
	}
	
	/// <summary>
	/// Does not check for null or ShowFlg_OFF itself; SetBlockTree returns early for hidden rails
	/// but the later steps still run, so callers filter hidden rails first.
	/// </summary>
	public void UpdateRail(int index){
		RailList[index].RailMgr = this;
		//ブロック設定
		SetBlockTree(index);
		//パスノード設定
		RailList[index].SetUpPos();
		//曲線状の場合、向きを再設定
   		RailList[index].UpDateDir();
		//架線柱の更新
		RailList[index].SearchChildKasenchu();

		//接続されているレールのサウンド更新
		RailList[index].EnableSound();

	}
	
	/// <summary>
	/// Reparents and activates the rail only when its parent is not yet the block; a negative
	/// BlockNo, as disabled rails get at creation, leaves it where it is, and a BlockNo past
	/// BlockList is logged.
	/// </summary>
	public void SetBlockTree( int index ){
		if(RailList[index].mRailFlg.ChkFlg( (int)Rail.RailFlg.ShowFlg_OFF ))return;
		if(RailList[index].BlockNo >= 0 ){
			if(RailList[index].BlockNo < BlockList.Count){
    			if(RailList[index].transform.parent!=BlockList[RailList[index].BlockNo].transform){
    				RailList[index].transform.parent = BlockList[RailList[index].BlockNo].transform;
    				RailList[index].gameObject.SetActive( true );
    			}
			} else {
				Debug.LogError(RailList[index].name+"BlockNo Err!!");
			}
		}
	}
	
	//レール名を再設定
	public void ReName( MdlMgr mdl_mgr){
		
		// Only fills mMdlMgr when it is unset; a different manager passed later is not used.
		if(mMdlMgr==null){
			mMdlMgr = mdl_mgr;
		}

		for( int i=0; i < RailList.Count; i ++ ){

   			RailList[i].RailMgr = this;
 			// A rail with a negative MdlIndex keeps its old name.
 			if(RailList[i].MdlIndex < 0){
				Debug.LogError("MdlIndex Err!! "+i);
				continue;
			}

			ReName(i);
		}
	}

	//レール名を再設定
	public void ReName( int index){

		// Finds the model whose list position equals MdlIndex, so an index at or past
		// MdlList.Count leaves the name unchanged; rail 3 with MdlIndex 7 becomes "[3]" plus model
		// 7's name.
		for( int i=0;i < mMdlMgr.MdlList.Count; i ++ ){
			if(RailList[index].MdlIndex == i){
				RailList[index].name = "["+index+"]"+mMdlMgr.MdlList[i].name;
				break;
			}
		}
	}

	/// <summary>
	/// InitPosFlg is cleared on every rail first so InitPos re-places each previous rail once. The
	/// steps then run strictly in turn: Init for each rail, MathLengthAll, UpdateAll; the
	/// RailBlockMgr is created only if none exists yet.
	/// </summary>
	IEnumerator _Init(){
	 	Mgr.mLoadingBar.Hide();
		AllInit = false;
		float rt = Time.realtimeSinceStartup;
		for(int i = 0;i < RailList.Count; i ++ ){
			RailList[i].InitPosFlg = false;
		}
		//初期化
		for(int i = 0;i < RailList.Count; i ++ ){
			if(LoadProgress!=null){
				LoadProgress("Rail Init",i,RailList.Count);
			}
			Init(i);
   			// Yields once 0.1 s have passed since the last yield, as the other loops do.
   			if(Time.realtimeSinceStartup-rt >= 0.1f){
   				yield return null;
   				rt = Time.realtimeSinceStartup;
   			}
		}
		AllInit = true;
		//経路長計算
		yield return StartCoroutine(MathLengthAll());
		yield return StartCoroutine(UpdateAll());
	 	Mgr.mLoadingBar.Hide();
		if( mRailBlockMgr == null ){
			mRailBlockMgr = new RailBlockMgr(this);
		}
	}

	//初期化
	public void Init( int index, rail_list rl = null ){

		if(RailList[index]==null) {
			Debug.LogError("Rail "+index+" Null!!");
			return;
		}

 		if(RailList[index].mRailFlg.ChkFlg( (int)Rail.RailFlg.ShowFlg_OFF ) ){
   			RailList[index].gameObject.SetActive( false );
   			return;
   		}

   		RailList[index].RailMgr = this;
 		//自動設定
 		if(!RailList[index].InitFlg) RailList[index].CallAutoSet();
 		
 		//カーブの場合は向きを設定し直す
   		if(RailList[index].JointDir != RailList[index].old_joint_dir || !AllInit ) RailList[index].UpDateDir();

		//位置関係設定
   		InitPos(index,rl);
	}

	//位置関係設定
	public void InitPos( int index, rail_list rl = null ) {
	 		
   		if(RailList[index].mRailFlg.ChkFlg( (int)Rail.RailFlg.ShowFlg_OFF ) ){
				RailList[index].gameObject.SetActive( false );
				return;
		}

		// 今のレールに紐付いたprev_rail（前のレール）が設定されているか
		if(RailList[index].PrevRailIndex >= 0 ){
			if( RailList[index].PrevRailIndex < 0
				|| RailList[index].PrevRailIndex >= RailList.Count
				|| index == RailList[index].PrevRailIndex
			){
				Debug.LogError("Err!! "+RailList[index].PrevRailIndex+"/"+RailList.Count);
				return;
			}
			// 紐付いたprev_railが位置設定済みか
			if(	RailList[RailList[index].PrevRailIndex] != null &&
				!RailList[RailList[index].PrevRailIndex].InitPosFlg ){
				Init( RailList[index].PrevRailIndex );
			}
		}
		
		if(RailList[index].PrevRailIndex >= 0 ){
			if(RailList[RailList[index].PrevRailIndex] != null) {
				if( RailList[RailList[index].PrevRailIndex].LastTrans != null ){
					// The rail starts at the previous rail's LastTrans, taking both its position
					// and rotation.
					RailList[index].transform.position = RailList[RailList[index].PrevRailIndex].LastTrans.transform.position;
					RailList[index].transform.rotation = RailList[RailList[index].PrevRailIndex].LastTrans.transform.rotation;
					// A turned piece (flag 5) turns on the joint now, so the pieces after it join its end.
					RailList[index].UpdateObject();
					
					// Set only in this branch, so a rail with no previous rail, or whose previous
					// rail has no LastTrans, keeps InitPosFlg false.
					RailList[index].InitPosFlg = true;

	 				if(Mgr.mStageTblMgr==null){
	 					Debug.LogError("Mgr.mStageTblMgr Null!!");
	 					return;
	 				}

 					// Without an explicit row, the table row with the same index is used.
 					if(	rl==null 
 						&& Mgr.mStageTblMgr.RailList!=null 
 						&& index < Mgr.mStageTblMgr.RailList.Length
					){
						rl = Mgr.mStageTblMgr.RailList[index];
					}
					
					if( rl != null ){
		 				// For each part j of this rail, the row's r[j].prev.rail names the rail
		 				// its nodes are linked to; parts past rl.r or with a null prev are logged
		 				// and skipped.
		 				for(int j = 0;j < RailList[index].RailCnt;j ++ ){
			 				if( j >= rl.r.Length ){
		 						Debug.Log("Rail Cnt Err!!:"+index);
		 						continue;
			 				}
		 					if( rl.r[j].prev == null ){
		 						Debug.Log("Prev Null!!");
								continue;
			 				}

		 					if(rl.r[j].prev.rail>=0){
		 						RailLineChk(index,rl.r[j].prev.rail);
		 					}
		 				}
					} else {
						// Without table data, the previous rail's NextRail_Index gets this index
						// in every slot up to RailCnt, appending when the list is short, and the
						// nodes are linked to the previous rail once per part; with RailCnt 2 and
						// a list of length 1, slot 0 is overwritten and one entry is added.
						Debug.LogError("InitPos Err!!");
						Rail prev_rail = RailList[RailList[index].PrevRailIndex];
		 				for(int j = 0;j < RailList[index].RailCnt;j ++ ){
		 					if( prev_rail.NextRail_Index.Count <= j ){
		 						prev_rail.NextRail_Index.Add(index);
		 					} else {
		 						prev_rail.NextRail_Index[j] = index;
		 					}
		 					RailLineChk(index,RailList[index].PrevRailIndex);
		 				}
					}

				}
			} else {
				Debug.LogError("PrevRail "+RailList[index].PrevRailIndex+" Null!!");
			}
		}
		
		// After the first full init, placing a rail also re-places, in a coroutine, every rail
		// that follows it, and their InitPos calls continue down the chain.
		if( AllInit ) StartCoroutine( PrevRailPosUpdate(index) );

	}
	
	public void _RailLineChk( int now, int prev ){
		RailLineChk(now, prev);
	}
	
	/// <summary>
	/// Trains are deactivated during the linecasts so their colliders are not hit. For each part of
	/// now, each segment from a node of prev to one of its Next nodes is linecast; a hit links the
	/// two nodes both ways. The returned list holds a prev node once per hitting segment.
	/// </summary>
	List<RailLine> RailLineChk(int now, int prev) {
		// 列車を一時非表示
		if(mTrainOrg!=null&&mTrainOrg.Length>0){
			for(int i=0;i<mTrainOrg.Length;i++){
				if(mTrainOrg[i]!=null) mTrainOrg[i].gameObject.SetActive(false);
			}
		}

		sCollider.enabled = true;

		RailLine prev_r=null;
		RaycastHit sHit;
		List<RailLine> rlist = new List<RailLine>();
		//現在のレールを取り出す。
		if(now>=RailList.Count){
			Debug.LogError("now:"+now+"RailListCnt:"+RailList.Count);
		}
		if(RailList[now] == null){
			Debug.LogError("RailList "+now+" Null!!");
		}
		for(int p = 0;p < RailList[now].RailCnt; p ++ ){
			//現在のパーツの経路上0番ノードを呼び出す
			RailLine now_r = RailList[now].GetRailLine(p,0);
			if(now_r==null){
				Debug.LogError("now_r Null!!");
				break;
			}
			sCollider.transform.position = now_r.transform.position;
			// A segment of prev that crosses this sphere of radius 2.5 around node 0 is treated as
			// joining it.
			sCollider.radius = 2.5f;

			//前のレールを取り出す。//設置予定のパーツの経路上最終ノードを呼び出す
			//ジャンクションレール対応
			for(int j = 0;j < RailList[prev].JointList.Length-1 ; j ++ ){
				for(int i = 0;i < RailList[prev].RailCnt; i ++ ){
					prev_r = RailList[prev].GetRailLine(i,j);
					if(prev_r==null){
						break;
					}
					
					for(int k = 0;k < prev_r.Next.Count;k ++ ){
						
						if(prev_r.Next[k]==null){
							Debug.LogError("Rail["+prev+"] Next["+k+"] Null!!");
							continue;
						}

						////レールに距離が近いもの同士が存在するかチェック
						if(Physics.Linecast(prev_r.transform.position,prev_r.Next[k].transform.position,out sHit)){
							//接続ポイントに現在のノードを登録する
							now_r.AddPrev(prev_r);
							//前のノードから接続ポイントへのノードを登録
							prev_r.AddNext(now_r,true);
							rlist.Add(prev_r);
						}
					}
				}
			}
		}

		sCollider.enabled = false;
		// 列車を再表示
		if(mTrainOrg!=null&&mTrainOrg.Length>0){
			for(int i=0;i<mTrainOrg.Length;i++){
				if(mTrainOrg[i]!=null) mTrainOrg[i].gameObject.SetActive(true);
			}
		}


		return rlist;
	}

	/// <summary>
	/// Re-places every rail whose PrevRailIndex is prevrail_no; the 0.016 s time check runs only
	/// after such a match.
	/// </summary>
	IEnumerator PrevRailPosUpdate( int prevrail_no ){
		float rt = Time.realtimeSinceStartup;
		for(int i = 0;i < RailList.Count; i ++ ){
			if(RailList[i]==null)continue;
			if(RailList[i].PrevRailIndex==prevrail_no){
				InitPos( i );
   				if(Time.realtimeSinceStartup-rt >= 0.016f){
   					yield return null;
   					rt = Time.realtimeSinceStartup;
   				}
   			}
		}
	}
	
	#region ロードとセーブ
	
	//ロード用
	public void Load(OpenFileName ofn){
		Debug.Log("Load "+ofn.file);
	}
	
	//セーブ用
	public void Save(OpenFileName ofn ){
		Debug.Log("Save "+ofn.file);
	}
	
	//リストクリア
	public void DeleteRailList(){
		// Each rail's GameObject is destroyed at once, then the list is replaced by a new empty
		// one and a garbage collection is forced.
		for( int i = 0; i < RailList.Count; i ++ ){
			if(RailList[i]==null)continue;
			DestroyImmediate(RailList[i].gameObject);
		}
		RailList = new List<Rail>();
		System.GC.Collect();
	}
	#endregion
	
	//無名ブロック再設定
	public void RecreateBlockList(){
		// Collects BlockNN children in number order up to the first missing one, emptying and
		// deactivating each. If fewer than 99 are found, objects named from the found count up to
		// Block99 are made and the scan runs again; with 40 found, Block40 to Block99 are created.
		// "D02" pads to two digits, so 5 becomes "05".
		BlockList.Clear();
		for(int i = 0;i < 1000 ;i ++ ){
			Transform block = BlockTree.Find( "Block"+i.ToString("D02") );
			if(block==null)break;
			NGUITools.DestroyChildren(block);
			block.gameObject.SetActive( false );
			BlockList.Add(block.gameObject);
		}
		if(BlockList.Count < 99){
			for(int i = BlockList.Count;i < 100;i ++ ){
				GameObject block = new GameObject( "Block"+i.ToString("D02") );
				cGameMgr.Instance.InitTransform(BlockTree,block.transform);
				block.SetActive( false );
			}
			RecreateBlockList();
		}
	}

	public void CreateStage( MdlMgr mdl_mgr, AmbMgr amb_mgr ){
 		RecreateBlockList();
		StartCoroutine(CreateStage_(mdl_mgr,amb_mgr));
	}

	/// <summary>
	/// No-op defaults let these be called without a subscriber; the null checks only matter if one
	/// is set to null.
	/// </summary>
	public System.Action<string,int,int> LoadProgress = (a,b,c)=>{};
	public System.Action<bool> CreateComp = (a)=>{};
	public System.Action<bool> UpdateComp = (a)=>{};

	/// <summary>
	/// Returns null when the model could not be made or has no Rail; only real rails are appended,
	/// so list index equals rail_data_index only while rows are created in order without gaps.
	/// </summary>
	public Rail CreateRail( int mdl_no, int rail_data_index ){
		rail_list rl = Mgr.mStageTblMgr.RailList[rail_data_index];

		if( rl.block < 0 || rl.block >= BlockList.Count)Debug.LogError("r.block Err!!:"+rail_data_index);

		Rail rail = null;

		//生成
		GameObject obj = mMdlMgr.MdlCreate(mdl_no,false);
		if(obj!=null)rail = obj.GetComponent<Rail>();
	
		if(rail!=null){

			//レールのセットアップ
			SetUpRail( mMdlMgr, rail, rail_data_index, mdl_no, rl );
			//レールリストに登録
			RailList.Add(rail);
		}
		return rail;
	 }
	
	/// <summary>
	/// Rows are built in order and the loop stops at the first bad mdl_no. Disabled rows still get
	/// a Rail in the list, which keeps indices aligned, but with BlockNo -1, inactive, and without
	/// a progress report or yield.
	/// </summary>
	IEnumerator CreateStage_( MdlMgr mdl_mgr, AmbMgr amb_mgr ){

		//mMdlMgrが未設定の場合、与えたのをセットする
		if(mMdlMgr==null){
			mMdlMgr = mdl_mgr;
		}

	 	Mgr.mLoadingBar.Hide();
   		float rt = Time.realtimeSinceStartup;
   		
   		int flg = (int)Rail.RailFlg.DisableFlg;
	   	// Mask for the DisableFlg bit of a row's flg; a flag number of 3 would give 8.
	   	ulong disable_flg = (ulong) ( 1 << flg );
	   	
 		for(int i = 0;i < Mgr.mStageTblMgr.RailList.Length;i ++ ){
 			
 			//モデルの番号を取得
 			int mdl_no = Mgr.mStageTblMgr.RailList[i].mdl_no;
	   		if(	mdl_no < 0 ||
	   			mdl_no >= mdl_mgr.MdlList.Count
	   		){
	   			Debug.LogError("CreateStage mdl_no Err!!:"+i+" "+mdl_no);
	   			break;
	   		}
 			
 			//レール生成
 			Rail rail = CreateRail( mdl_no, i );
 			// A model without a Rail stops the build here, as a bad mdl_no does, so every rail
 			// built keeps its table index in RailList.
 			if( rail==null ){
 				Debug.LogError("rail Err!!");
 				break;
 			}

	   		//無効フラグの確認
 			if( (Mgr.mStageTblMgr.RailList[i].flg & disable_flg ) > 0
 			){
				rail.BlockNo = -1;
				rail.gameObject.SetActive(false);
 			} else {
	 			
 				//画面のロード処理更新
 				if(LoadProgress!=null){
 					LoadProgress("CreateRail",i,Mgr.mStageTblMgr.RailList.Length );
 				} else {
 					Debug.Log(i+"/"+Mgr.mStageTblMgr.RailList.Length);
 				}
 				//一定時間ごとに更新
 				if(Time.realtimeSinceStartup-rt >= 0.1f){
	 				yield return null;
 					rt = Time.realtimeSinceStartup;
 				}
	 			
			}
 		}
 		//画面のロード処理更新
 		if(LoadProgress!=null){
 			// The remaining stages report as steps 1 to 3 of 4.
 			LoadProgress("Init Start",1,4 );
 		} else {
 			Debug.Log("CreateStage_ Init");
 		}

 		//レールの初期化処理
 		yield return StartCoroutine(_Init());
 		
 		//画面のロード処理更新
 		if(LoadProgress!=null){
 			LoadProgress("Rename Start",2,4 );
 		} else {
 			Debug.Log("CreateStage_ Rename");
 		}
 		//レール名(オブジェクト名)をIndexの情報から変更する
   		ReName( mdl_mgr );
   		
 		//画面のロード処理更新
 		if(LoadProgress!=null){
 			LoadProgress("amb_mgr.CreateStage Start",3,4 );
 		} else {
	 		Debug.Log("CreateStage_ amb_mgr.CreateStage");
 		}

	 	Mgr.mLoadingBar.Hide();

		if(Mgr.mComicMgr!=null){
			yield return StartCoroutine(Mgr.mComicMgr.SetRailEvent());
		}

   		// Broken rails are paired with nearby ones before ambient objects are made; CreateAmb's
   		// callback later fires CreateComp.
   		AllRailLengthChk();

 		CreateAmb(mdl_mgr, amb_mgr);
	}

	/// <summary>
	/// Copies one table row into the rail: index, model, previous rail, block, offset, direction,
	/// length share and flags, and names it "[index]" plus the model name.
	/// </summary>
	public void SetUpRail( MdlMgr mdl_mgr, Rail r, int index, int mdl_no, rail_list rl ){

		//モデルの情報を取得
		int base_kasenchu = mdl_mgr.MdlList[mdl_no].KasenChu;
		
		//レールのセットアップ
		r.RailIndex = index;
		r.MdlIndex = mdl_no;
		r.Kasenchu_Index = rl.kasenchu_mdl_no;

		//生成されたレールの名前をレール番号と変更
		r.name = "["+index+"]"+mdl_mgr.MdlList[mdl_no].name;
		
		r.PrevRailIndex = rl.prev_rail;
		r.BlockNo = rl.block;
		r.BasePos = rl.offsetpos;
		r.JointDir = rl.dir;
		r.LengthPer = rl.per;

		r.mRailFlg.Set(0,rl.flg);
		
		//架線柱作成
		CreateKasenchu(mdl_mgr,r,rl.kasenchu_mdl_no,base_kasenchu);
	}

	/// <summary>
	/// An existing pole is destroyed first. 255 or -1 means the model's default pole, made only
	/// when that default is 0 to 253; 254 or -2 means no pole; any other value is a model number.
	/// Poles are made at JointList[0].
	/// </summary>
	public void CreateKasenchu(MdlMgr mdl_mgr, Rail r, int mdl_no, int base_mdl_no ){
		//既に架線柱がある場合削除
		if(r.KasenchuObject != null) DestroyImmediate(r.KasenchuObject);
		//未指定の場合はモデルの基本架線柱を設定
		if(mdl_no == 255 || mdl_no == -1){
			if(base_mdl_no < 254 && base_mdl_no >= 0){
				r.KasenchuObject = mdl_mgr.MdlCreate(base_mdl_no,true,r.JointList[0]);
			}
		} else 
		//架線柱なし
		if(mdl_no == 254 || mdl_no == -2){
		} else {
			r.KasenchuObject = mdl_mgr.MdlCreate(mdl_no,true,r.JointList[0]);
		}
	}

	public void CreateAmb( MdlMgr mdl_mgr, AmbMgr amb_mgr ){
		amb_mgr.CreateComp = CreateAmbComp;
 		amb_mgr.CreateStage(mdl_mgr, this);
 
 	}
	void CreateAmbComp(bool flg){
		if(CreateComp!=null){
			CreateComp(true);
		}
	}

	/// <summary>
	/// Collects rails with no next rails (is_next_null) or with a negative next index
	/// (is_next_index_null), each rail at most once; a rail caught by the first test is not checked
	/// by the second.
	/// </summary>
	public List<Rail> ChkNullRail( bool is_next_null=false,bool is_next_index_null=false){
		List<Rail> null_list = new List<Rail>();

		for(int rail_index = 0; rail_index < RailList.Count; rail_index++ ){
			if(RailList[rail_index]==null){
				Debug.Log("RailList["+rail_index+"] Null!!");
				continue;
			}
			
			if(is_next_null){
					if( RailList[rail_index].NextRail_No == null || RailList[rail_index].NextRail_No.Count <= 0 ){
						if(null_list.IndexOf(RailList[rail_index])<0) null_list.Add(RailList[rail_index]);
					Debug.LogError("RailList["+rail_index+"] Next Null!!");
					continue;
				}
			}
			
			if(is_next_index_null){
				for(int next = 0;next < RailList[rail_index].NextRail_No.Count; next++ ){
					if(RailList[rail_index].NextRail_No[next] < 0){
						if(null_list.IndexOf(RailList[rail_index])<0) null_list.Add(RailList[rail_index]);
						Debug.LogError("RailList["+rail_index+"] NextRail["+next+"] Null!!");
					}
				}
			}
		}

		return null_list;
	}

	/// <summary>
	/// For each listed rail, reads its table row and links each built next rail back to it with
	/// RailLineChk.
	/// </summary>
	public void NullRailRec( List<Rail> null_list ){
		if(null_list==null){
			Debug.LogError("NullRailRec Null!!");
			return;
		}

		for(int i = 0; i < null_list.Count; i ++ ){
			int RailIndex = null_list[i].RailIndex;

			if( RailIndex < 0 || RailIndex >= Mgr.mStageTblMgr.RailList.Length){
				Debug.LogError("RailIndex Err!!:"+RailIndex);continue;
			}
			
			rail_list rl = Mgr.mStageTblMgr.RailList[RailIndex];
			
			for(int next = 0;next < rl.r.Length; next++ ){
				// Only a next rail that was built is linked (a row the build stopped at, or past the table, is not).
				if(GetRail(rl.r[next].next.rail)!=null){
					RailLineChk(rl.r[next].next.rail, RailIndex);
				}
			}
		}
	}

	public RailLine GetRailLine(int r, int no){
		
		if(r < 0 || r >= RailList.Count){
			Debug.LogError("GetRailLine Err!!");
			return null;
		}
		
		// no packs part and node as part*100+node, so 305 is part 3, node 5; nodes must stay below
		// 100.
		int line = no/100;
		int node = no%100;
		
		return RailList[r].GetRailLine(line,node);
	}
	
	/// <summary>
	/// Pairs every broken rail with nearby broken rails.
	/// </summary>
	public void AllRailLengthChk(){
		for(int i = 0; i < RailList.Count; i ++){
			Rail rail = GetRail(i);
			if(rail.mRailFlg.ChkFlg( (int)Rail.RailFlg.BrokenFlg )){
				RailLengthChk(rail);
			}
		}
	}
	
	public void RailLengthChk(Rail raildata){
		// r starts at 100 and shrinks to each closer match. near keeps every rail that was
		// closest so far, not only the final nearest, so farther rails found earlier are also
		// checked.
		float r = 100f;
		List<int>near = new List<int>();
		for(int i = 0; i < RailList.Count; i ++){
			if(i==raildata.RailIndex)continue;
			
			Rail rail = GetRail(i);
			
			if(rail.mRailFlg.ChkFlg( (int)Rail.RailFlg.BrokenFlg )){
				float d = Vector3.Distance(rail.transform.position,raildata.transform.position);
				if(d<r){
					near.Add(i);
					r = d;
				}
			}
		}
		
		for(int i = 0;i < near.Count;i ++){
			LengthChk( raildata, RailList[near[i]] );
		}
	
	}
	
	/// <summary>
	/// For each node of raildata that has a next node, picks the nearest node of r that also has
	/// one, is not already its next or prev, and lies from 3 up to but not including 20 units away;
	/// the pair is added to each other's group. With distances 2, 8 and 15, 2 is too close and 8 is
	/// chosen.
	/// </summary>
	public void LengthChk(Rail raildata, Rail r){
	
		if(r.RailLineList==null){
			Debug.LogError("Rail"+r.RailIndex+"RailLineList Null!!");
			return;
		}
		if(raildata.RailIndex==r.RailIndex)return;
		
		for(int rc = 0;rc < raildata.RailCnt; rc++){
			for(int ci = 0; ci < raildata.JointList.Length; ci++){
				
				if(raildata.RailLineList[rc,ci]!=null){
					RailLine rd = raildata.RailLineList[rc,ci];
					
					if(  rd.Next.Count<=0 ) continue;

					float shortest_point = 20;
					RailLine choice_rl = null;
					
					for(int rtc = 0;rtc < r.RailCnt; rtc++){
						for(int i = 0; i < r.JointList.Length; i ++){
							if(r.RailLineList[rtc,i]!=null){
		 						RailLine rtd = r.RailLineList[rtc,i];
		 		
		 						if( rtd.Next.Count<=0 ) continue;
		 						
		 						//次と繋がっているならcontinue
		 						bool chknext=false;
		 						for(int nxti=0;nxti<rd.Next.Count;nxti++){
			 						if(rd.Next[nxti]==rtd){
			 							chknext=true;
			 							break;
			 						}
		 						}
		 						if(chknext)continue;
		 						
		 						//前と繋がっているならcontinue
		 						bool chkprev=false;
		 						for(int prvi=0;prvi<rd.Prev.Count;prvi++){
			 						if(rd.Prev[prvi]==rtd){
			 							chkprev=true;
			 							break;
			 						}
		 						}
		 						if(chkprev)continue;
		 						
		 						float d = Vector3.Distance(rd.transform.position,rtd.transform.position);
		 						if(d < 3)continue;
		 						if(d<shortest_point){
		 							choice_rl = rtd;
		 							shortest_point = d;
		 						}
		 					}
		 				}
		 			}
		 			
		 					if(choice_rl!=null){
		 						rd.AddGroup(choice_rl);
		 						choice_rl.AddGroup(rd);
				}
			}
			}
		}
	}
}
