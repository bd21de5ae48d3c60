/*
 * Keeps blocks from prev_show before to next_show after the current one active (blocks 4 to 8 for
 * block 5 by default) and hides the rest.
 */
using UnityEngine;

public class RailBlockMgr
{
	public	RailMgr		mRailMgr ;
	public	int			NowBlock ;

	public	RailBlockMgr( RailMgr mgr )
	{
		mRailMgr = mgr ;
	}

	public	void	ChangeBlock( int no , int prev_show = 1 , int next_show = 3 )
	{
		NowBlock	=	no ;
		
		for( int i = 0 ; i < mRailMgr.BlockList.Count ; i ++ )
		{
			 mRailMgr.BlockList[ i ].gameObject.SetActive( ( ( i < no - prev_show ) || ( i > no + next_show ) ) == false ) ;
		}
	}

	public	void	ResetBlock( )
	{
		ChangeBlock( NowBlock , 1 , 3 ) ;
	}



}
