/*
 * Keeps a fixed number of track markers, each a RailLine, a distance along it and a countdown, and
 * reports which live marker a wheel has reached. Set writes slot 0, and Inq shifts every slot back
 * by one, dropping the last. UpDate counts the live countdowns down. Chk and Del test a wheel's
 * line and distance against each live slot. RailChkInt adds an int per slot that shifts with it.
 */
using UnityEngine;

public class RailChk {
	public	int			m_ChkCnt ;
	private	_RailChk[]	m_pRailChk ;
	
	public RailChk() {
	}
	
	public void Create( int cnt ) {
		
		if( m_pRailChk != null ) {
			Debug.LogError( "cRailChk::Create Err" ) ;
		}
		
		m_ChkCnt = cnt ;
		
		// A count of zero or less leaves no slots, so every loop runs zero times.
		if( m_ChkCnt <= 0 ) {
			return ;
		}
		
		m_pRailChk = new _RailChk[ m_ChkCnt ] ;
		for( int i = 0 ; i < m_ChkCnt ; i ++ ) {
			m_pRailChk[ i ] = new _RailChk() ;
		}
	}
	
	private void Release() {
		m_pRailChk = null ;
		m_ChkCnt = 0 ;
	}
	
	public void Init() {
		for( int i = 0 ; i < m_ChkCnt ; i ++ ) {
			// A slot is live only while its frame is above 0.
			m_pRailChk[ i ].frame = -1 ;
		}
	}
	
	public void Set( RailLine r , float len , float f ) {
		m_pRailChk[ 0 ].chkrailline	= r ;
		m_pRailChk[ 0 ].length		= len ;
		m_pRailChk[ 0 ].frame		= f ;
	}
	
	public void UpDate( float update_frame ) {
		for( int i = 0 ; i < m_ChkCnt ; i ++ ) {
			// Expired slots are passed over: Del can clear one between live ones.
			if( m_pRailChk[ i ].frame > 0 ) {
				m_pRailChk[ i ].frame -= update_frame ;
			} else {
				continue ;
			}
		}
	}
	
	public int Chk( int ouhuku , TrainWheel p )
	{
		return	Chk( ouhuku , p.NowRail , p.WheelPos.localPosition.z );
	}
	
	public int Chk( int ouhuku , RailLine p , float len )
	{
		for( int i = 0 ; i < m_ChkCnt ; i ++ )
		{
			// An expired slot is passed over, as Del can clear one between live ones.
			if( m_pRailChk[ i ].frame <= 0 ) {
				continue ;
			}
			
			if( Chk( ouhuku, i, p, len ) ) {
				return i ;
			}
		}
		
		return -1 ;
	}
	
	public void Del( TrainWheel p ) {
		Del( p.NowRail , p.WheelPos.localPosition.z ) ;
	}
	
	public void Del( RailLine p , float len ) {
		for( int i = 0 ; i < m_ChkCnt ; i ++ ) {
			if( m_pRailChk[ i ].frame <= 0 ) {
				continue ;
			}
			
			// Slot i is cleared once the wheel has passed it (ouhuku is not used by the slot test).
			if( Chk( 0, i, p, len ) ) {
				m_pRailChk[ i ].frame = -1 ;
			}
		}
	}

	private	int	Cnt( ) {
		int		num = 0 ;
		for( int i = 0 ; i < m_ChkCnt ; i ++ ) {
			if( m_pRailChk[ i ].frame > 0 ) {
				num ++ ;
			}
		}

		return	( num ) ;
	}

	/// <summary>
	/// Reached means the wheel is on the marker's line, or on one of the two lines after it
	/// (walking back through Prev[0]), at a distance not below the marker's. Marker (A, 3.0)
	/// matches 3.2 on A or on A's successor.
	/// </summary>
	public bool Chk( int ouhuku , int no , RailLine p , float len ) {
		if( m_pRailChk[ no ].chkrailline == p ) {
			if( len >= m_pRailChk[ no ].length ) {
				return true ;
			}
		}
		
		RailLine	chkroad	= p.Prev[ 0 ] ;
		for( int i = 0 ; i < 2 ; i ++ ) {
			if( m_pRailChk[ no ].chkrailline == chkroad ) {
				if( len >= m_pRailChk[ no ].length ) {
					return true ;
				}
			}
			
			chkroad = chkroad.Prev[ 0 ] ;
		}
		
		return false ;
	}

	public	void	Inq()
	{
		for( int i = m_ChkCnt - 1 ; i > 0 ; i -- )
		{
			m_pRailChk[ i ].chkrailline	= m_pRailChk[ i - 1 ].chkrailline ;
			m_pRailChk[ i ].length		= m_pRailChk[ i - 1 ].length ;
			m_pRailChk[ i ].frame		= m_pRailChk[ i - 1 ].frame ;
		}
	}

	public class _RailChk	{
		public	RailLine	chkrailline ;
		public	float		length ;
		public	float		frame ;

		public _RailChk() {
			chkrailline = null ;
			length = 0.0f ;
			frame = 0.0f ;
		}
	}
}


public class RailChkInt	: RailChk
{
	public	int[]	Value ;
	
	public RailChkInt() {
	}
	
	public void CreateInt( int cnt ) {
		Create( cnt ) ;
		Value	=	new int[ cnt ] ;
	}

	// The value of the marker the wheel has reached, int.MaxValue when it has reached none.
	public	new	int	Chk( int ouhuku , TrainWheel p ) {
		int	i	=	base.Chk( ouhuku , p ) ;
		return	i < 0 ? int.MaxValue : Value[ i ] ;
	}

	public	void	Set( int v , RailLine r , float len , float f ) {

		Inq( ) ;

		Value[ 0 ]	= v ;
		Set( r , len  , f ) ;
	}
	
	/// <summary>
	/// Value shifts with the slots only when Inq is called through a RailChkInt reference, because
	/// this method hides the base one instead of overriding it.
	/// </summary>
	public	void	Inq()
	{
		base.Inq() ;
		
		for( int i = m_ChkCnt - 1 ; i > 0 ; i -- )
		{
			Value[ i ]	= Value[ i - 1 ] ;
		}
	}
}
