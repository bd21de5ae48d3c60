/*
 * Holds a track position as rail number, node number and length, where -1, -1, 0 means unset.
 */
using UnityEngine;

////レールのポイント情報を格納するクラス
public class RailPoint {
	
	public int rail;
	public int no;
	public float length;
	
	public RailPoint(){
		Init();
	}

	public void Init(){
		rail = -1;
		no = -1;
		length = 0;
	}
	
	public void Set( int r,int n,float l){
		rail = r;
		no = n;
		length = l;
	}
	
	public void Set( RailPoint r ){
		rail = r.rail;
		no = r.no;
		length = r.length;
	}
	
	public bool Chk( RailPoint r ){
		if( 
			rail == r.rail &&
			no == r.no && 
			length == r.length
		) return true;
		
		return false;
	}
	
	/// <summary>
	/// Compares rail and node only, ignoring length.
	/// </summary>
	public bool Chk_RN( RailPoint r ){
		if( 
			rail == r.rail &&
			no == r.no
		) return true;
		
		return false;
	}

	/// <summary>
	/// Any field at its reset value makes this false, so a point with length 0 counts as unset.
	/// </summary>
	public bool IsEnable(){
		if( 
			rail != -1 &&
			no != -1 && 
			length != 0
		) return true;
		
		return false;
	}
}
