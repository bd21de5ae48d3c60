/*
 * Holds one track piece of up to four parallel rails, each a chain of bone transforms, plus the
 * RailLine graph built on them. AutoSet counts the rails and fills RailList and RailLineList by
 * child name. It then links the lines along each rail and across rails, and reads the overhead
 * wires. SetUpPos snaps the piece onto the end of PrevRail. MathLength and UpDateDir refresh
 * lengths, directions, slope and cant after a move. Once the RailMgr reports all rails
 * initialised, MathLength also records each rail's neighbouring piece and bone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Rail : JointMdl//レール1本に対応する情報
{
	/// <summary>
	/// Number of parallel rails, 0 to 4, from GetRailCnt. It is the first index of RailList and
	/// RailLineList.
	/// </summary>
	public	int				RailCnt ;
	int		kasen_cnt ;
	public	bool			InitPosFlg	=	false ;							//最初に、絶対座標に再配置したか
	public	List<Rail>		NextRail	=	new List<Rail>( ) ;

	/// <summary>
	/// Indexed [rail, bone], with one column for every entry of JointList.
	/// </summary>
	public	Transform[ , ]			RailList ;
	public	RailLine[ , ]			RailLineList ;

	public	int						PrevRailIndex = -1 ;
	public	GameObject				LeftObject ;
	public	GameObject				RightObject ;

	public	GameObject				KasenchuObject ;
	public	Kasen[]					KasenObject	=	null ;

	/// <summary>
	/// Per wire, the transforms found under the first and last bone of the rail with the same
	/// index.
	/// </summary>
	public	Transform[]				LineStart ;
	public	Transform[]				LineEnd ;

	public	FlashObject[]			mFlashObject	=	null ;

	public	Rail			PrevRail	=	null ;

	public	cBit32Array		mRailFlg	=	new cBit32Array( 1 ) ;				// 16 : 木を表示するか
																				// 17 : 木を表示するか
	// Bit positions in mRailFlg, numbered as Define.eRailFlg; BrokenFlg rails let a drift jump across to a near one.
	public	enum	RailFlg	{ ShowFlg_OFF = (int)Define.eRailFlg.RAIL_FLG_NO_DRAW , DisableFlg = (int)Define.eRailFlg.RAIL_FLG_DISABLE , BrokenFlg = (int)Define.eRailFlg.RAIL_FLG_DRIFT_FLY }

	public	int				RailIndex = -1;
	public	int				MdlIndex = -1 ;

	public	int				Kasenchu_Index = -1 ;

	/// <summary>
	/// Filled by MathLength: per rail, the RailIndex and bone number it leads into or comes from,
	/// or -1 when there is none.
	/// </summary>
	[Readonly]
	public	List<int>		NextRail_No		=	new List<int>( ) ;
	[Readonly]
	public	List<int>		NextRail_Index	=	new List<int>( ) ;
	[Readonly]
	public	List<int>		PrevRail_No		=	new List<int>( ) ;
	[Readonly]
	public	List<int>		PrevRail_Index	=	new List<int>( ) ;

	public	Transform		GetPosTransform ;
	
	//レール接続をする際の参照用データ
	public	float			StartLv = 0.0f ;
	public	float			EndLv = 0.0f ;
	/// <summary>
	/// Start pitch minus end pitch, from UpdateLv in degrees. KntSub is the same for roll.
	/// </summary>
	public	float			LvSub = 0.0f ;

	public	float			StartKnt = 0.0f ;
	public	float			EndKnt = 0.0f ;
	public	float			KntSub = 0.0f ;

	public	bool			InitFlg	=	false ;
	private	bool			Zero_Lv ;
	private	bool			Zero_Knt ;

	public	RailMgr			RailMgr ;
	public	float			ZeroParam ;
	public	int				BlockNo ;

	public	void	GetKasen()
	{
		kasen_cnt = 0 ;

		// The wires are taken from child Kasen components, so their count sets the size of
		// LineStart and LineEnd. Inactive ones count: the rail is still inactive here (MdlCreate).
		KasenObject = transform.GetComponentsInChildren< Kasen >( true ) ;
		if( KasenObject != null )
		{
			kasen_cnt = KasenObject.Length ;
		}
		if( kasen_cnt > 0 )
		{
			LineStart	=	new Transform[ kasen_cnt ] ;
			LineEnd		=	new Transform[ kasen_cnt ] ;

			//最初のD03を接続情報とする
			for( int c = 0 ; c < kasen_cnt ; c ++ )
			{
				BuffList.Clear( ) ;
				// Wire c is read from rail c, so there cannot be more Kasen children than rails.
				FindChildToAddList( RailList[ c , 0 ].transform , "L" , "D3" , c * 100 , false ) ;
				if( BuffList.Count > 0 )
				{
					LineStart[ c ] = BuffList[ 0 ] ;
				}
			}

			//最後のD03を接続情報とする
			for( int c = 0 ; c < kasen_cnt ; c ++ )
			{
				BuffList.Clear( ) ;
				// RailList.Length / RailCnt is the column count, so this is the last bone: 2 rails
				// and 5 joints give 10 / 2 − 1 = 4.
				FindChildToAddList( RailList[ c , RailList.Length / RailCnt - 1 ].transform , "L" , "D3" , c * 100 + 1 , false ) ;
				if( BuffList.Count > 0 )
				{
					LineEnd[ c ] = BuffList[ 0 ] ;
				}
			}

			UpdateKasenDir( ) ;
		}
	}

	private void OnDestroy( )
	{
		if( KasenchuObject != null )
		{
			DestroyImmediate( KasenchuObject ) ;
		}
	}

	/// <summary>
	/// Bad indices log an error and fall back to bone 0 of the rail, or to [0, 0] for a bad rail.
	/// Bones are accepted only up to JointList.Length − 2.
	/// </summary>
	public	Transform		GetRailTransform( int rail_no , int bone_no )
	{
		if( rail_no < 0 || rail_no >= RailCnt )
		{
			Debug.LogError( "GetPos Rail Err!!" ) ;
			return RailList[ 0 , 0 ] ;
		}

		if( bone_no < 0 || bone_no >= JointList.Length - 1 )
		{
			Debug.LogError( "GetPos Bone Err!!" ) ;
			return RailList[ rail_no , 0 ] ;
		}
		return RailList[ rail_no , bone_no ] ;
	}

	/// <summary>
	/// Builds the tables through AutoSet on first use. A bad rail gives null; a bad bone gives the
	/// rail's first line.
	/// </summary>
	public	RailLine		GetRailLine( int rail_no , int bone_no )
	{
		if( RailLineList == null )
		{
			AutoSet( ) ;
			if( RailLineList == null )
			{
				Debug.LogError( "RailList Null!!" ) ;
				return null ;
			}
		}
		if( rail_no < 0 || rail_no >= RailCnt )
		{
			Debug.LogError( "GetPos Rail Err!!" ) ;
			return null ;
		}

		if( bone_no < 0 || bone_no >= JointList.Length - 1 )
		{
			Debug.LogError( "GetPos Bone Err!!" ) ;
			return RailLineList[ rail_no , 0 ] ;
		}

		return RailLineList[ rail_no , bone_no ] ;
	}
	
	//だめ、Next.Countが長い順に並ベナオす
	public	void	NextSort( int rail_index )
	{
		// Unlike the getters, this loop reaches every bone, including the last.
		for( int r = 0 ; r < RailCnt ; r ++ )
		{
			for( int b = 0 ; b <= JointList.Length - 1 ; b ++ )
			{
				RailLineList[ r , b ].NextSort( rail_index ) ;
			}
		}
	}

	//接続済みの物としてストックする
	public	void AddNextRail( Rail r )
	{
		// Duplicates are ignored, so SetUpPos can run again for the same piece.
		foreach( Rail next in NextRail )
		{
			if( next == r )
			{
				return ;
			}
		}
		//ここに来る時は、同じ物は入っていないので登録
		NextRail.Add( r ) ;
	}



	public	void	SetUpPos( )
	{
		//始まるレールは接続が無い
		//次のレールを接続する
		if( PrevRail != null )
		{
			// Registers as a successor, then copies the previous piece's end pose. A turned piece
			// is also rotated 180° about Y.
			PrevRail.AddNextRail( this ) ;

			//接続先の座標向きをコピー
			if( PrevRail.LastTrans != null )
			{
				transform.position	=	PrevRail.LastTrans.position ;
				if( mRailFlg.ChkFlg( (int)Define.eRailFlg.RAIL_FLG_TURN ) )
				{
					transform.rotation	=	PrevRail.LastTrans.rotation * Quaternion.Euler( 0 , 180 , 0 ) ;
				}
				else
				{
					transform.rotation	=	PrevRail.LastTrans.rotation  ;
				}
			}
		}
		UpdateObject( ) ;
		
		UpdateOffsetPos( false ) ;
		UpDateJointDir( ) ;	//向き情報更新
		old_joint_dir = JointDir ;
	}

	public	bool	MathLength( )
	{
		UpdateObject( ) ;
		if( RailList == null || RailLineList == null )
		{
			FindRailLine( ) ;
			if( RailList == null || RailLineList == null )
			{
				Debug.LogError( "RailList Null!!" ) ;
				return false ;
			}
		}
		if( RailMgr != null )
		{
			// Before RailMgr.AllInit, only UpdateObject and UpdateKasenDir run here; no lengths or
			// neighbour tables are computed.
			if( RailMgr.AllInit == true )
			{
				List<RailLine>	NextLine	=	new List<RailLine>( ) ;

				for( int r = 0 ; r < RailCnt ; r ++ )
				{
					for( int b = 0 ; b < JointList.Length - 1 ; b ++ )
					{
						RailLine	line	=	GetRailLine( r , b ) ;
						if( line != null )
						{
							line.MathLength( ) ;
						}
						else
						{
							//線があればこの中は通らない
							Debug.LogError( "RailLineList[" + r + "," + b + "] Err!!" ) ;
							continue ;
						}
						//次の線情報が、他のRail情報だったら反対側を取っておく
						if( line.Next != null && line.Next.Count > 0 )
						{
							// A line whose first successor lies on another piece's GameObject is
							// an end joining the next piece.
							if( line.Next[ 0 ].Parent.gameObject != gameObject )
							{
								NextLine.Add( line ) ;
							}
						}
							
					}
				}
	
				NextRail_No.Clear( ) ;
				NextRail_Index.Clear( ) ;
				PrevRail_No.Clear( ) ;
				PrevRail_Index.Clear( ) ;
				for( int r = 0 ; r < RailCnt ; r ++ )
				{
					// Entry r is the r-th such end, collected in rail-then-bone order. Rails
					// beyond the ends found get -1.
					if( NextLine.Count <= 0 || r >= NextLine.Count )	//次の線情報が無かったら
					{
						NextRail_No.Add( -1 ) ;
						NextRail_Index.Add( -1 ) ;
					}
					else
					{
						NextRail_No.Add( NextLine[ r ].Next[ 0 ].Parent.RailIndex ) ;
						NextRail_Index.Add( NextLine[ r ].Next[ 0 ].BoneNo ) ;
					}
					// The predecessor is the first Prev of the rail's first bone.
					if( RailLineList[ r , 0 ].Prev == null || RailLineList[ r , 0 ].Prev.Count <= 0 )
					{
						PrevRail_No.Add( -1 ) ;
						PrevRail_Index.Add( -1 ) ;
					}
					else
					{
						PrevRail_No.Add( RailLineList[ r , 0 ].Prev[ 0 ].Parent.RailIndex ) ;
						PrevRail_Index.Add( RailLineList[ r , 0 ].Prev[ 0 ].BoneNo ) ;
					}
				}
			}
		}
		UpdateKasenDir( ) ;
		return true ;
	}

	//オブジェクト側の表示変更
	public	void	UpdateObject( )
	{
		// The turn is re-applied on every call. With no previous piece it is 180° about Y from the
		// identity. An unturned piece's rotation is left alone.
		if( mRailFlg.ChkFlg( (int)Define.eRailFlg.RAIL_FLG_TURN ) )
		{
			// A turned piece faces back along the end of the piece before it, as SetUpPos turns it.
			Rail	prev	=	RailMgr != null ? RailMgr.GetRail( PrevRailIndex ) : PrevRail ;
			transform.rotation	=	( prev != null && prev.LastTrans != null ? prev.LastTrans.rotation : Quaternion.identity ) * Quaternion.Euler( 0 , 180 , 0 ) ;
		}
		if( LeftObject != null )
		{
			LeftObject.SetActive( mRailFlg.ChkFlg( 16 ) ) ;
		}
		if( RightObject != null )
		{
			RightObject.SetActive( mRailFlg.ChkFlg( 17 ) ) ;
		}
	}

	//CSVツール側からの呼び出し用 関数名を変更している
	public	void	CallAutoSet( )
	{
		AutoSet( ) ;
	}

	/// <summary>
	/// InitFlg is cleared for the rebuild and set again only after the tables, links and wires are
	/// in place.
	/// </summary>
	private	void	AutoSet( )
	{
		InitFlg = false ;
		//BaseJointが設定されていない時は、RailNoハコの位置を実値に入れ替える
		if( BaseJoint == null )
		{
			BaseJoint = transform ;
		}
		
		//最初にレールの本数をみる
		GetRailCnt( ) ;

		if( LineStart != null )
		{
			LineStart.Initialize( ) ;
		}
		if( LineEnd != null )
		{
			LineEnd.Initialize( ) ;
		}

		GetJointTransForm( ) ;
		old_joint_dir = Vector3.zero ;
		UpDateJointDir( ) ;
		FindRailLine( ) ;
		
		// Each line links to the next bone on its rail (the last bone gets none), to the same bone
		// on every other rail as a group, and back to the previous bone.
		for( int r = 0 ; r < RailCnt ; r ++ )
		{
			for( int b = 0 ; b <= JointList.Length - 1 ; b ++ )
			{
				RailLineList[ r , b ].Parent = this ;
				if( b < JointList.Length - 1 )
				{
					RailLineList[ r , b + 1 ].Parent = this ;
					RailLineList[ r , b ].AddNext( RailLineList[ r , b + 1 ] , false ) ;
				}
				for( int r2 = 0 ; r2 < RailCnt ; r2 ++ )
				{
					if( r2 != r )
					{
						RailLineList[ r , b ].AddGroup( RailLineList[ r2 , b ] ) ;
					}
				}

				//前の線情報
				if( b > 0 )
				{
					RailLineList[ r , b ].AddPrev( RailLineList[ r , b - 1 ] ) ;
				}
				
			}
		}
		GetKasen( ) ;
		BuffList.Clear( ) ;
		UpdateOffsetPos( false ) ;
		InitFlg = true ;
	}

	/// <summary>
	/// Counts which of R000, R100, R200 and R300 appear under BaseJoint. Each name found adds one,
	/// so R000 and R200 alone still give 2.
	/// </summary>
	private	void	GetRailCnt( )
	{
		string	rail_name ;
		RailCnt = 0 ;
		//RailCntが0でもエラーが出ていない。しかし、本番では実数値があるぽ。
		List<Transform>	list	=	cGameMgr.Instance.SearchChild< Transform >( BaseJoint ) ;

		for( int r = 0 ; r < 4 ; r ++ )
		{
			rail_name = "R" + ( r * 100 ).ToString( "D3" ) ;
			if( list.Find( delegate( Transform x )
			             { return x.name == rail_name ; }
			             )	
				!= null )
			{
				RailCnt++ ;
			}
		}
		
	}

	public	void	FindRailLine( )
	{
		if( RailList != null )
		{
			RailList.Initialize( ) ;
		}
		if( RailLineList != null )
		{
			RailLineList.Initialize( ) ;
		}
		BuffList.Clear( ) ;
		

		RailList 		= 	new Transform[ RailCnt ,  JointList.Length];
		RailLineList	=	new RailLine[	RailCnt , JointList.Length] ;
//RailList [px,py]
//x:接続線
//y:何番目の線か
		for( int r = 0 ; r < RailCnt ; r ++ )
		{
			for( int b = 0 ; b < JointList.Length ; b ++ )
			{
				FindChildToAddList( JointList[ b ] , "R" , "D3" , r * 100 , false ) ;
			}
			//BuffListをソート
			BuffList.Sort( delegate( Transform obj1 , Transform obj2 )
			{
				return string.Compare( obj1.name , obj2.name ) ;
			} ) ;

			//LUTの並べ替えが済んだので、正式にデータを入れる
			for( int b = 0 ; b < JointList.Length ; b ++ )
			{
				RailList[ r , b ] = BuffList[ b ] ;
			}
			BuffList.Clear( ) ;
		}
		//BuffListのデータをRailNo,BoneNoの方に移動する。RailLineクラスは無ければ追加する
		for( int r = 0 ; r < RailCnt ; r ++ )
		{
			for( int b = 0 ; b < JointList.Length  ; b ++ )
			{
				// A RailLine is added where one is missing, so every cell of the table holds one.
				if( RailList[ r , b ].GetComponent< RailLine >( ) == null )
				{
					RailList[ r , b ].gameObject.AddComponent< RailLine >( ) ;
				}
				RailLineList[ r , b ] = RailList[ r , b ].GetComponent< RailLine >( ) ;
				RailLineList[ r , b ].GetBoneNo( ) ;
			}
		}
	}

	//Editor上で動かして、再生前には削除する
	//RailLineの情報の初期化
	public	void	DeleteRailLineClass( )
	{
		// Only the components are destroyed; RailLineList is left as it is.
		if( RailList == null )
		{
			return ;
		}
		for( int r = 0 ; r < RailCnt ; r ++ )
		{
			for( int b = 0 ; b <= JointList.Length - 1 ; b ++ )
			{
				if( RailList[ r , b ] != null )
				{
					Destroy( RailList[ r , b ].GetComponent< RailLine >( ) ) ;
				}
			}
		}
	}

	private	void	UpdateKasenDir( )
	{
		for( int i = 0 ; i < KasenObject.Length ; i ++ )
		{
			KasenObject[ i ].SetDir( ) ;
		}
	}

	IEnumerator UpdateNext( )
	{
		// Waits a frame, then places each following piece one frame apart.
		yield return null ;
		for( int i = 0 ; i < NextRail.Count ; i ++ )
		{
			NextRail[ i ].SetUpPos( ) ;
			yield return null ;
		}
	}

	public void UpDateDir( )
	{
		UpDateJointDir( ) ;
		UpdateKasenDir( ) ;
		MathLength( ) ;
		old_joint_dir = JointDir ;

		UpdateLv( ) ;
		//架線柱
		if( KasenchuObject != null )
		{
			KasenchuObject.transform.position		=	JointList[ 0 ].position ;
			KasenchuObject.transform.rotation		=	Quaternion.Euler( 0 , JointList[ 0 ].rotation.eulerAngles.y , 0 ) ;
		}
		UpdateOffsetPos( false ) ;
	}

	public	void	UpdateLv( )
	{
		//レールの仰角、捻れ角度を調整
		StartLv		=	JointList[ 0 ].rotation.eulerAngles.x ;
		EndLv		=	LastTrans.rotation.eulerAngles.x ;
		if( StartLv < -180 )
		{
			StartLv	+=	360 ;
		}
		else if( StartLv > 180 )
		{
			StartLv	-=	360 ;
		}
		if( EndLv < -180 )
		{
			EndLv	+=	360 ;
		}
		else if( EndLv > 180 )
		{
			EndLv	-=	360 ;
		}
		
		LvSub	=	StartLv - EndLv ;

		StartKnt	=	JointList[ 0 ].rotation.eulerAngles.z ;
		EndKnt		=	LastTrans.rotation.eulerAngles.z ;
		if( StartKnt < -180 )
		{
			StartKnt	+=	360 ;
		}
		else if( StartKnt > 180 )
		{
			StartKnt	-=	360 ;
		}
		if( EndKnt < -180 )
		{
			EndKnt	+=	360 ;
		}
		else if( EndKnt > 180 )
		{
			EndKnt	-=	360 ;
		}
		
		KntSub	=	StartKnt - EndKnt  ;

	}


	//接続されているレールのサウンド更新: the piece's own sounds (a crossing bell ...) start once it is placed
	public	void	EnableSound( )
	{
		// Inactive children are included, so sources on hidden parts are enabled too.
		AudioSource[]	list	=	GetComponentsInChildren< AudioSource >( true ) ;
		for( int i = 0 ; i < list.Length ; i ++ )
		{
			list[ i ].enabled = true ;
		}
	}

	public	void	SearchChildKasenchu( )
	{
		for( int i = 0 ; i < transform.childCount ; i ++ )
		{
			// Only direct children are searched; the first whose lowercase name contains
			// "kasenchu" is taken.
			if( transform.GetChild( i ).name.ToLower( ).IndexOf( "kasenchu" ) >= 0 )
			{
				KasenchuObject = transform.GetChild( i ).gameObject ;
				break ;
			}
		}

		//架線柱
		if( KasenchuObject != null )
		{
			KasenchuObject.transform.position		=	JointList[ 0 ].position ;
			// The pole takes the first joint's position and only its yaw, so it stays upright on
			// slopes and cant.
			KasenchuObject.transform.rotation		=	Quaternion.Euler( 0 , JointList[ 0 ].rotation.eulerAngles.y , 0 ) ;
		}
	}
}
