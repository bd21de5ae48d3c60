using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A model bent along a chain of joints: the base of Rail and AmbObj.
/// Child names it looks for (under BaseJoint; the object itself when BaseJoint is not set):
///   J000, J001, J002 ...  the joints, each one a child of the one before (J000 at any depth under
///                         BaseJoint), up to the first missing number. J000 takes BasePos and BaseRot
///                         on top of its model pose; every later joint is turned by JointDir and its
///                         distance to the joint before is scaled by LengthPer. The last joint is
///                         LastTrans, where the next piece snaps on (BaseJoint when there is no joint).
///   R000 R100 R200 R300   (Rail) rail nodes: under joint b a direct child "R" + (line * 100 + b) in
///                         three digits per line, up to 4 lines (R000, R100 under J000; R001, R101
///                         under J001 ...).
///   L000 / L001           (Rail) wire anchors of line c: "L" + c*100 under the line's first node and
///                         "L" + (c*100 + 1) under its last node.
/// </summary>
public class JointMdl : MonoBehaviour
{
	public	Transform			BaseJoint ;
	public	Transform[]			JointList ;
	public	Transform			LastTrans ;

	// The values below are in the joints' own axes; old_* hold the ones the joints carry now.
	public	Vector3				JointDir	=	Vector3.zero ;		// bend at each joint (degrees)
	public	Vector3				old_joint_dir	=	Vector3.zero ;
	public	Vector3				BasePos		=	Vector3.zero ;		// offset of J000
	public	Vector3				old_base_pos	=	Vector3.zero ;
	public	Vector3				BaseRot		=	Vector3.zero ;		// turn of J000 (degrees)
	public	Vector3				old_base_rot	=	Vector3.zero ;
	public	float				LengthPer	=	1.0f ;				// joint spacing scale
	public	float				old_length_per	=	1.0f ;

	public	List<Transform>		BuffList	=	new List<Transform>( ) ;

	// The joints' pose as the model was built, recorded once per joint list.
	private	Transform[]				mDesignJoint ;
	private	Vector3[]				mDesignPos ;
	private	Quaternion[]			mDesignRot ;
	private	SkinnedMeshRenderer[]	mSkinnedMesh ;

	void Awake( )
	{
		GetJointTransForm( ) ;
	}

	public	void	GetJointTransForm( )
	{
		if( BaseJoint == null )
		{
			BaseJoint = transform ;
		}
		List<Transform>	list	=	new List<Transform>( ) ;
		Transform		joint	=	FindJoint( BaseJoint , "J" + 0.ToString( "D3" ) ) ;
		while( joint != null )
		{
			list.Add( joint ) ;
			joint = FindJoint( joint , "J" + list.Count.ToString( "D3" ) ) ;
		}
		JointList	=	list.ToArray( ) ;
		LastTrans	=	JointList.Length > 0 ? JointList[ JointList.Length - 1 ] : BaseJoint ;
		ChkDesign( ) ;
	}

	// Turns every joint after the first by JointDir and spaces it by LengthPer.
	public	void	UpDateJointDir( )
	{
		ChkJoint( ) ;
		for( int b = 1 ; b < JointList.Length ; b ++ )
		{
			JointList[ b ].localRotation	=	mDesignRot[ b ] * Quaternion.Euler( JointDir ) ;
			JointList[ b ].localPosition	=	mDesignPos[ b ] * LengthPer ;
		}
		old_length_per = LengthPer ;
		if( mSkinnedMesh != null )
		{
			ReBounds( ) ;
		}
	}

	// force: also when BasePos equals the offset already applied.
	public	void	UpdateOffsetPos( bool force )
	{
		ChkJoint( ) ;
		if( JointList.Length <= 0 || ( !force && BasePos == old_base_pos ) )
		{
			return ;
		}
		JointList[ 0 ].localPosition	=	mDesignPos[ 0 ] + BasePos ;
		old_base_pos = BasePos ;
	}

	// force: also when BaseRot equals the turn already applied.
	public	void	UpdateBaseRot( bool force )
	{
		ChkJoint( ) ;
		if( JointList.Length <= 0 || ( !force && BaseRot == old_base_rot ) )
		{
			return ;
		}
		JointList[ 0 ].localRotation	=	mDesignRot[ 0 ] * Quaternion.Euler( BaseRot ) ;
		old_base_rot = BaseRot ;
	}

	/// <summary>
	/// Adds to BuffList the children of parent (all descendants when all_child) named prefix + n,
	/// n written with num_format, for n from number to the end of its hundred: number 100 takes
	/// R100 ... R199, number 1 takes L001 ... L099.
	/// </summary>
	public	void	FindChildToAddList( Transform parent , string prefix , string num_format , int number , bool all_child )
	{
		for( int i = 0 ; i < parent.childCount ; i ++ )
		{
			Transform	child	=	parent.GetChild( i ) ;
			int			n ;
			if( child.name.StartsWith( prefix )
				&& int.TryParse( child.name.Substring( prefix.Length ) , NumberStyles.None , CultureInfo.InvariantCulture , out n )
				&& prefix + n.ToString( num_format ) == child.name
				&& n >= number && n / 100 == number / 100 )
			{
				BuffList.Add( child ) ;
			}
			if( all_child )
			{
				FindChildToAddList( child , prefix , num_format , number , true ) ;
			}
		}
	}

	public	void	GetSkinnedMeshRenderer( )
	{
		mSkinnedMesh = GetComponentsInChildren< SkinnedMeshRenderer >( true ) ;
	}

	// Widens each skinned mesh's bounds over every joint, so a bent model is not culled.
	public	void	ReBounds( )
	{
		ChkJoint( ) ;
		if( mSkinnedMesh == null )
		{
			GetSkinnedMeshRenderer( ) ;
		}
		for( int i = 0 ; i < mSkinnedMesh.Length ; i ++ )
		{
			Transform	space	=	mSkinnedMesh[ i ].rootBone != null ? mSkinnedMesh[ i ].rootBone : mSkinnedMesh[ i ].transform ;
			Bounds		b		=	mSkinnedMesh[ i ].sharedMesh != null ? mSkinnedMesh[ i ].sharedMesh.bounds : new Bounds( space.InverseTransformPoint( LastTrans.position ) , Vector3.zero ) ;
			for( int j = 0 ; j < JointList.Length ; j ++ )
			{
				b.Encapsulate( space.InverseTransformPoint( JointList[ j ].position ) ) ;
			}
			mSkinnedMesh[ i ].localBounds = b ;
		}
	}

	private	void	ChkJoint( )
	{
		if( JointList == null || JointList.Length <= 0 || LastTrans == null )
		{
			GetJointTransForm( ) ;
		}
		else
		{
			ChkDesign( ) ;
		}
	}

	// A new joint list is taken as it stands: its pose is the model's, with no offset, turn or scale.
	private	void	ChkDesign( )
	{
		bool	same	=	mDesignJoint != null && mDesignJoint.Length == JointList.Length ;
		for( int b = 0 ; same && b < JointList.Length ; b ++ )
		{
			same = mDesignJoint[ b ] == JointList[ b ] ;
		}
		if( same )
		{
			return ;
		}
		mDesignJoint	=	(Transform[])JointList.Clone( ) ;
		mDesignPos		=	new Vector3[ JointList.Length ] ;
		mDesignRot		=	new Quaternion[ JointList.Length ] ;
		for( int b = 0 ; b < JointList.Length ; b ++ )
		{
			mDesignPos[ b ]	=	JointList[ b ].localPosition ;
			mDesignRot[ b ]	=	JointList[ b ].localRotation ;
		}
		old_base_pos	=	Vector3.zero ;
		old_base_rot	=	Vector3.zero ;
		old_length_per	=	1.0f ;
	}

	private	Transform	FindJoint( Transform t , string joint_name )
	{
		for( int i = 0 ; i < t.childCount ; i ++ )
		{
			if( t.GetChild( i ).name == joint_name )
			{
				return t.GetChild( i ) ;
			}
		}
		for( int i = 0 ; i < t.childCount ; i ++ )
		{
			Transform	found	=	FindJoint( t.GetChild( i ) , joint_name ) ;
			if( found != null )
			{
				return found ;
			}
		}
		return null ;
	}
}
