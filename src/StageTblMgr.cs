/*
 * Reads a stage text into the public arrays, section by section. Open first empties everything
 * through Remove. It then walks the lines from cGameMgr.ReadTblLine, and a bracketed line sets the
 * current section. Each other line is split by ReadTbl, checked against that section's column
 * minimum in SectionCol, and handed to ReadRow, which fills the private working list for the
 * section. The working lists become the public arrays only once every line has been read. An
 * amb_data row attaches to an amb_list row that was already read, so in the text it must come
 * after that row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The stage table: models, rails, switch priorities, train start positions, scenery, stations,
/// events, rain and CPU rows, read from the stage text. The format is in the README ("Stage table
/// format"): tab-separated rows under a section line such as [rail_list], "//" comment lines.
/// </summary>
public class StageTblMgr : ClassBase
{
	public	mdl_list[]		MdlList			=	new mdl_list[ 0 ] ;
	public	rail_list[]		RailList		=	new rail_list[ 0 ] ;
	public	rail_pri[]		RailPriList		=	new rail_pri[ 0 ] ;
	public	start_pos[]		RailPos			=	new start_pos[ 0 ] ;		// one per train
	public	amb_list[]		AmbList			=	new amb_list[ 0 ] ;
	public	string			Station_Str		=	"" ;						// the station name bundle
	public	int				Station_Line ;
	public	StationData[]	StationDataList	=	new StationData[ 0 ] ;
	public	event_data[]	EventDataList	=	new event_data[ 0 ] ;
	public	event_data[]	RainDataList	=	new event_data[ 0 ] ;
	public	cpu_data[]		CpuDataList		=	new cpu_data[ 0 ] ;

	// At a switch on rail rail_index, the way into rail pri_rail_index comes first.
	public class rail_pri
	{
		public	int		rail_index ;
		public	int		pri_rail_index ;
	}

	// Where a train starts: rail r.rail, line/node r.no (line*100+node), p along that node.
	public class start_pos
	{
		public	RailPoint	r	=	new RailPoint( ) ;
		public	float		p ;
	}

	// Fewest columns a row of each section needs.
	static readonly Dictionary<string,int>	SectionCol	=	new Dictionary<string,int>( )
	{
		{ "mdl_list" , 3 } , { "rail_list" , 10 } , { "rail_pri" , 2 } , { "rail_pos" , 3 } ,
		{ "amb_list" , 2 } , { "amb_data" , 8 } , { "station" , 2 } , { "station_data" , 4 } ,
		{ "event_data" , 4 } , { "rain_data" , 4 } , { "cpu_data" , 7 } ,
	} ;

	/// <summary>
	/// Working lists that ReadRow fills during Open; they are copied into the matching public
	/// arrays at the end of Open.
	/// </summary>
	List<mdl_list>		mdl		=	new List<mdl_list>( ) ;
	List<rail_list>		rail	=	new List<rail_list>( ) ;
	List<rail_pri>		pri		=	new List<rail_pri>( ) ;
	List<start_pos>		pos		=	new List<start_pos>( ) ;
	List<amb_list>		amb		=	new List<amb_list>( ) ;
	List<StationData>	station	=	new List<StationData>( ) ;
	List<event_data>	ev		=	new List<event_data>( ) ;
	List<event_data>	rain	=	new List<event_data>( ) ;
	List<cpu_data>		cpu		=	new List<cpu_data>( ) ;

	/// <summary>
	/// Reads the whole stage text. False when there is no text; a bad row or an unknown section is
	/// logged and skipped, and the rest is read.
	/// </summary>
	public bool Open( string text )
	{
		// Clearing first keeps a second Open from adding to the rows of the first, and it leaves
		// every array empty when false is returned.
		Remove( ) ;
		if( string.IsNullOrEmpty( text ) )
		{
			Debug.LogError( "StageTbl Null!!" ) ;
			return false ;
		}
		// Falls back to the scene-wide cGameMgr when Mgr is not set.
		cGameMgr	mgr		=	Mgr != null ? Mgr : cGameMgr.Instance ;
		string		section	=	null ;
		foreach( string line in mgr.ReadTblLine( text ) )
		{
			string	head	=	line.Trim( ) ;
			// The test runs on the trimmed line, so " [rail_list] " also opens section
			// "rail_list"; the lookup is case-sensitive.
			if( head.StartsWith( "[" ) && head.EndsWith( "]" ) )
			{
				section = head.Substring( 1 , head.Length - 2 ) ;
				if( !SectionCol.ContainsKey( section ) )
				{
					Debug.LogError( "StageTbl unknown section " + head + ", its rows are skipped" ) ;
				}
				continue ;
			}
			// The unknown header was already logged once, so its rows are dropped without a
			// message each.
			if( section != null && !SectionCol.ContainsKey( section ) )
			{
				continue ;
			}
			string[]	f	=	mgr.ReadTbl( line ) ;
			// Rows before any header are logged and skipped; section == null is tested first, so
			// SectionCol is never indexed with null.
			if( section == null || f.Length < SectionCol[ section ] || !ReadRow( section , f ) )
			{
				Debug.LogError( "StageTbl [" + section + "] row skipped: " + line ) ;
			}
		}
		// Rows that failed are simply absent, so later indexes into these arrays shift past any
		// skipped row.
		MdlList			=	mdl.ToArray( ) ;
		RailList		=	rail.ToArray( ) ;
		RailPriList		=	pri.ToArray( ) ;
		RailPos			=	pos.ToArray( ) ;
		AmbList			=	amb.ToArray( ) ;
		StationDataList	=	station.ToArray( ) ;
		EventDataList	=	ev.ToArray( ) ;
		RainDataList	=	rain.ToArray( ) ;
		CpuDataList		=	cpu.ToArray( ) ;
		return true ;
	}

	public void Remove( )
	{
		mdl.Clear( ) ; rail.Clear( ) ; pri.Clear( ) ; pos.Clear( ) ; amb.Clear( ) ;
		station.Clear( ) ; ev.Clear( ) ; rain.Clear( ) ; cpu.Clear( ) ;
		MdlList			=	new mdl_list[ 0 ] ;
		RailList		=	new rail_list[ 0 ] ;
		RailPriList		=	new rail_pri[ 0 ] ;
		RailPos			=	new start_pos[ 0 ] ;
		AmbList			=	new amb_list[ 0 ] ;
		Station_Str		=	"" ;
		Station_Line	=	0 ;
		StationDataList	=	new StationData[ 0 ] ;
		EventDataList	=	new event_data[ 0 ] ;
		RainDataList	=	new event_data[ 0 ] ;
		CpuDataList		=	new cpu_data[ 0 ] ;
	}

	// One row of a known section with enough columns; false when a value does not read.
	bool ReadRow( string section , string[] f )
	{
		switch( section )
		{
		case "mdl_list":
		{
			mdl_list	m	=	new mdl_list( ) ;
			m.mdl_name = f[ 0 ] ;
			if( !Int( f[ 1 ] , out m.kasenchu_mdl ) || !Flg( f[ 2 ] , out m.flg ) ) return false ;
			mdl.Add( m ) ;
			return true ;
		}
		case "rail_list":
		{
			rail_list	r	=	new rail_list( ) ;
			// Eight fixed columns are followed by prev/next rail pairs: 12 columns give 2 links,
			// and 11 columns fail here.
			if( ( f.Length - 8 ) % 2 != 0 ) return false ;
			if( !Int( f[ 0 ] , out r.mdl_no ) || !Int( f[ 1 ] , out r.prev_rail ) || !Int( f[ 2 ] , out r.block )
				|| !Vec( f[ 3 ] , out r.offsetpos ) || !Vec( f[ 4 ] , out r.dir ) || !Float( f[ 5 ] , out r.per )
				|| !Flg( f[ 6 ] , out r.flg ) || !Int( f[ 7 ] , out r.kasenchu_mdl_no ) ) return false ;
			r.r = new rail_list.rail_link[ ( f.Length - 8 ) / 2 ] ;
			for( int j = 0 ; j < r.r.Length ; j ++ )
			{
				r.r[ j ] = new rail_list.rail_link( ) ;
				// On failure the half-built rail is dropped, because rail.Add is never reached.
				if( !Int( f[ 8 + j * 2 ] , out r.r[ j ].prev.rail ) || !Int( f[ 9 + j * 2 ] , out r.r[ j ].next.rail ) ) return false ;
			}
			rail.Add( r ) ;
			return true ;
		}
		case "rail_pri":
		{
			rail_pri	p	=	new rail_pri( ) ;
			if( !Int( f[ 0 ] , out p.rail_index ) || !Int( f[ 1 ] , out p.pri_rail_index ) ) return false ;
			pri.Add( p ) ;
			return true ;
		}
		case "rail_pos":
		{
			start_pos	p	=	new start_pos( ) ;
			if( !Int( f[ 0 ] , out p.r.rail ) || !Int( f[ 1 ] , out p.r.no ) || !Float( f[ 2 ] , out p.p ) ) return false ;
			pos.Add( p ) ;
			return true ;
		}
		case "amb_list":
		{
			amb_list	a	=	new amb_list( ) ;
			if( !Int( f[ 0 ] , out a.rail_no ) || !Float( f[ 1 ] , out a.length ) ) return false ;
			amb.Add( a ) ;
			return true ;
		}
		case "amb_data":
		{
			int			list ;
			amb_data	a	=	new amb_data( ) ;
			// list indexes the amb_list rows read so far, so list 0 with no amb_list before it
			// fails.
			if( !Int( f[ 0 ] , out list ) || list < 0 || list >= amb.Count
				|| !Int( f[ 1 ] , out a.mdl_no ) || !Int( f[ 2 ] , out a.parentindex ) || !Vec( f[ 3 ] , out a.offsetpos )
				|| !Vec( f[ 4 ] , out a.dir ) || !Vec( f[ 5 ] , out a.joint_dir ) || !Float( f[ 6 ] , out a.per )
				|| !Float( f[ 7 ] , out a.size_per ) ) return false ;
			amb[ list ].datalist.Add( a ) ;
			return true ;
		}
		case "station":
		{
			int		line ;
			// A later [station] row overwrites an earlier one; only the last is kept.
			if( !Int( f[ 1 ] , out line ) ) return false ;
			Station_Str = f[ 0 ] ;
			Station_Line = line ;
			return true ;
		}
		case "station_data":
		{
			StationData	s	=	new StationData( ) ;
			if( !Int( f[ 0 ] , out s.Index ) || !Int( f[ 1 ] , out s.Rail ) || !Float( f[ 2 ] , out s.Offset ) ) return false ;
			s.StationName = f[ 3 ] ;
			// The fifth column is optional and defaults to an empty string.
			s.Hurigana = f.Length > 4 ? f[ 4 ] : "" ;
			station.Add( s ) ;
			return true ;
		}
		case "event_data":
		case "rain_data":
		{
			event_data	e	=	new event_data( ) ;
			if( !Int( f[ 0 ] , out e.event_no ) || !Int( f[ 1 ] , out e.event_type ) || !Int( f[ 2 ] , out e.rail_no )
				|| !Float( f[ 3 ] , out e.offset ) ) return false ;
			// Every column after the fourth is a parameter; a row of exactly 4 columns gets an
			// empty array.
			e.param = new float[ f.Length - 4 ] ;
			for( int i = 0 ; i < e.param.Length ; i ++ )
			{
				if( !Float( f[ 4 + i ] , out e.param[ i ] ) ) return false ;
			}
			( section == "event_data" ? ev : rain ).Add( e ) ;
			return true ;
		}
		case "cpu_data":
		{
			cpu_data	c	=	new cpu_data( ) ;
			if( !Int( f[ 0 ] , out c.rail ) || !Int( f[ 1 ] , out c.train_no ) || !Int( f[ 2 ] , out c.run_type )
				|| !Int( f[ 3 ] , out c.min_len ) || !Int( f[ 4 ] , out c.max_len ) || !Int( f[ 5 ] , out c.max_speed )
				|| !Int( f[ 6 ] , out c.min_speed ) ) return false ;
			cpu.Add( c ) ;
			return true ;
		}
		}
		return false ;
	}

	static bool Int( string s , out int v )
	{
		// The invariant culture makes parsing independent of the system locale;
		// NumberStyles.Integer allows a sign and surrounding white space.
		return int.TryParse( s , NumberStyles.Integer , CultureInfo.InvariantCulture , out v ) ;
	}

	static bool Float( string s , out float v )
	{
		// Always reads '.' as the decimal point, which Vec needs because ',' separates its three
		// parts.
		return float.TryParse( s , NumberStyles.Float , CultureInfo.InvariantCulture , out v ) ;
	}

	// Decimal, or hexadecimal after "0x".
	static bool Flg( string s , out ulong v )
	{
		// Only a lowercase "0x" switches to hex: "0x1F" gives 31, while "0X1F" fails, because
		// NumberStyles.None accepts digits only.
		if( s.StartsWith( "0x" ) )
		{
			return ulong.TryParse( s.Substring( 2 ) , NumberStyles.AllowHexSpecifier , CultureInfo.InvariantCulture , out v ) ;
		}
		return ulong.TryParse( s , NumberStyles.None , CultureInfo.InvariantCulture , out v ) ;
	}

	// "x,y,z"
	static bool Vec( string s , out Vector3 v )
	{
		string[]	a	=	s.Split( ',' ) ;
		v = Vector3.zero ;
		// "1,2" or "1,2,3,4" fails; on failure v may hold the parts that did read, but the row is
		// rejected anyway.
		return a.Length == 3 && Float( a[ 0 ] , out v.x ) && Float( a[ 1 ] , out v.y ) && Float( a[ 2 ] , out v.z ) ;
	}
}
