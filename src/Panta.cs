/*
 * Positions and animates the spark where a pantograph meets an overhead wire, and switches a
 * second particle system, RainParticle, on and off with it. PantaData makes one Panta per mount
 * point and forwards each call to all of them. CreateComp must run first to bind and silence the
 * emission modules. Each UpdatePanta advances a phase counter, then tests the wheels in order
 * until one settles the result. A linecast along each wire of the wheel's rail gives the spark
 * position, and the phase picks its size, rotation and mesh.
 */
using UnityEngine;

public class Panta : MonoBehaviour
{
	public	BoxCollider	Collider ;

	public	Transform SparkPos	=	null ;
	public	GameObject	SparkObject;
	public	GameObject	SparckMesh0;
	public	GameObject	SparckMesh1;
	public	ParticleSystem			SparkParticle	=	null ;
	/// <summary>
	/// Bound only by CreateComp; every toggle of spark emission goes through this copy.
	/// </summary>
	public	ParticleSystem.EmissionModule	SparkEm ;

	public	ParticleSystem			RainParticle	=	null ;
	public	ParticleSystem.EmissionModule	RainEm ;
	/// <summary>
	/// Rate curve that SetRainRate re-reads, edits and writes back whole.
	/// </summary>
	public	ParticleSystem.MinMaxCurve		RainEm_Curve ;
	public	float							BaseRainRate ;
	public	bool							IsDebugHit		=	false ;
	public	Vector3	KasenStart ;
	public	Vector3	KasenEnd ;
	RaycastHit	HitPos;
	/// <summary>
	/// Phase counter in [0, 3]. Its floor picks the step: 1 hides the spark, 0 and 2 choose the
	/// mesh, and any change of floor re-rolls size and rotation.
	/// </summary>
	float SparkNo;
	int OldSparkNo;

	public	TrainWheel[] ChkWheel;//車輪
	/// <summary>
	/// Last rate applied. Starting at -1 lets the first call with any non-negative rate take
	/// effect.
	/// </summary>
	public  float rain_rate = -1.0f ;

	//Update時にパンタの架線が切れるかチェックをする
	//切れたら放電を表示
	public	void HideSperk()
	{
		SparkObject.transform.localScale = Vector3.zero ;
		if( RainParticle != null )
		{
			RainEm.enabled = false ;
		}
	}
	/// <summary>
	/// Must run before SetRainRate or the hit tests, because SparkEm and RainEm are bound to their
	/// particle systems only here.
	/// </summary>
	public	void CreateComp()
	{
		if( SparkParticle != null )
		{
			SparkParticle.Stop() ;
			SparkEm = SparkParticle.emission ;
			SparkEm.enabled = false ;
		}

		if( RainParticle != null )
		{
			RainParticle.Stop() ;
			RainEm = RainParticle.emission ;
			RainEm_Curve = RainEm.rateOverTime ;
			RainEm.enabled = false  ;
		}

	}
	public	void	SetRainRate( float rate )
	{
		if( RainParticle == null )
		{
			return ;
		}
		// An unchanged rate skips rewriting the curve.
		if( rate == rain_rate )
		{
			return ;
		}
		rain_rate = rate ;
		RainEm_Curve = RainEm.rateOverTime ;
		// Constant rate, with min and max equal: a BaseRainRate of 40 and a rate of 0.5 give 20
		// per second.
		RainEm_Curve.constantMin = ( BaseRainRate * rain_rate ) ;
		RainEm_Curve.constantMax = RainEm_Curve.constantMin ;
		RainEm.rateOverTime = RainEm_Curve ;
	}

	public void UpdatePanta ( float speed )
	{
		UpdatePantaSpark() ;
		// Under 2 in either direction counts as stopped. The phase above still advanced.
		if(speed<2.0f && speed >-2.0f )//列車がとまっていたら
		{
			SparkObject.transform.localScale = Vector3.zero ;
			return ;
		}


		// ChkKasenHit returns true in every case except a miss on all wires, so the next wheel is
		// tried only after such a miss.
		for(int i=0;i<ChkWheel.Length;i++)
		{
			if( ChkKasenHit( ChkWheel[i] ) == true )
			{
				return ;
			}
		}

	}
	private void UpdatePantaSpark()
	{
		OldSparkNo = Mathf.FloorToInt( SparkNo ) ;

		// Each step is at least 0.2, so the phase keeps cycling at very low game speed. At speed 1
		// the counter runs 1, 2, 3, then reaches 4 and wraps to 0.
		if( cGameMgr.Instance.GameSpeed() < 0.2f )
		{
		    SparkNo += 0.2f ;
		}
		else
		{
			SparkNo += cGameMgr.Instance.GameSpeed() ;
		}


		if(SparkNo>3.0f)
		{
			SparkNo = 0 ;
		}
	}
	public	bool	ChkKasenHit( TrainWheel wheel )
	{
		// Step 1 is a blink. The spark hides, rain is left as it was, and the wheel counts as
		// handled.
		if( Mathf.FloorToInt( SparkNo ) == 1 )
		{
			SparkObject.transform.localScale = Vector3.zero ;
			return true ;
		}
		if( wheel.NowRail.Parent == null || wheel.NowRail.Parent.KasenObject == null )
		{
			SparkObject.transform.localScale = Vector3.zero ;
			if( RainParticle != null )
			{
				RainEm.enabled = false ;
			}
			return	true ;
		}
		if( wheel.ParentTrack != null )
		{
			if( wheel.ParentTrack.ParentBody.mParentOrg.IsBlind == true )
			{
				SparkObject.transform.localScale = Vector3.zero ;
				if( RainParticle != null )
				{
					RainEm.enabled = false ;
				}
				return	true ;
			}
		}
		// The casts are masked to this object's layer so they can hit the pantograph's collider.
		// The collider is on only while they run and is switched off on both exits below.
		Collider.enabled = true ;
		for(int i=0;i<wheel.NowRail.Parent.KasenObject.Length;i++)
		{
			// The first wire whose StartPos-to-EndPos segment hits sets the spark at the hit point
			// and starts the rain.
			if( Physics.Linecast( wheel.NowRail.Parent.KasenObject[i].StartPos.position , wheel.NowRail.Parent.KasenObject[i].EndPos.position ,out HitPos , 1 << gameObject.layer ) )
			{
				SparkPos.transform.position = HitPos.point;
				UpdateSparckSize();
				Collider.enabled = false ;
				
				if( RainParticle != null )
				{
					if( !RainParticle.isPlaying )
					{
						RainParticle.Play() ;
					}
					RainEm.enabled = true ;
				}
				return true;
			}
			SparkObject.transform.localScale = Vector3.zero ;
		}
		Collider.enabled = false ;
		if( RainParticle != null )
		{
			RainEm.enabled = false ;
		}
		return false ;
	}
	private void UpdateSparckSize()
	{
		if( SparkParticle != null )
		{
			SparkEm.enabled = false ;
		}
		// A new step re-rolls the spark. Random.Range(0,1000) yields 0..999, so 951..999 (49 in
		// 1000) give a large 1–2 spark with particles; the rest give a small 0.05–0.2 one.
		// Rotation about Y and Z is random too.
		if(OldSparkNo != Mathf.FloorToInt( SparkNo ) )
		{
			//大きさのランダム
			if(Random.Range(0,1000)>950)
			{
				if( SparkParticle != null )
				{
					SparkEm.enabled = true ;
				}
				SparkObject.transform.localScale = new Vector3(Random.Range(1.0f,2.0f),Random.Range(1.0f,2.0f),Random.Range(1.0f,2.0f));
			}
			else
			{
				SparkObject.transform.localScale = new Vector3(Random.Range(0.05f,0.2f),Random.Range(0.05f,0.2f),Random.Range(0.05f,0.2f));
			}
			//回転のランダム
			SparkObject.transform.localRotation = Quaternion.Euler(0,Random.Range(0.0f,360.0f),Random.Range(0.0f,360.0f));
		}
		// Step 0 shows mesh 0 and step 2 shows mesh 1. Step 3 keeps whichever mesh was showing.
		if(Mathf.FloorToInt( SparkNo ) == 0)
		{
			SparckMesh0.SetActive(true);
			SparckMesh1.SetActive(false);
		}
		if(Mathf.FloorToInt( SparkNo ) == 2)
		{
			SparckMesh0.SetActive(false);
			SparckMesh1.SetActive(true);
		}
		SparkPos.transform.localScale  =  Vector3.one ;
	}
	
};
public class PantaData : MonoBehaviour {

	public	GameObject[]	PantaPos	=	null ;
	public	Panta[]			mPanta		=	null ;
	public	int[]			TrackIndex ;


//パンタの火花を作成
	public	void	CreatePanta()
	{
		// With no mount points mPanta stays null, and SetRainRate, UpdatePanta and HideSperk then
		// do nothing.
		if( PantaPos.Length <= 0 )
		{
			return	;
		}
		mPanta = new Panta[ PantaPos.Length ] ;
		for( int i = 0 ; i < PantaPos.Length ; i ++ )
		{
			// One copy of the shared spark prefab per mount point, parented to that point.
			Panta	obj	=	GameObject.Instantiate( cGameMgr.Instance.PantaSparkParticle ) ;

			cGameMgr.Instance.ChangeParent( PantaPos[ i ].transform , obj.transform ) ;
			obj.gameObject.SetActive(true);
			
			mPanta[ i ] = obj ;
		}
	}
	public	void	CreateComp()
	{
		for( int i = 0 ; i < mPanta.Length ; i ++ )
		{
			mPanta[ i ].CreateComp() ;
		}
	}
	public	void	SetRainRate( float rate )
	{
		if( mPanta != null )
		{
			for( int i = 0 ; i < mPanta.Length ; i ++ )
			{
				mPanta[ i ].SetRainRate( rate ) ;
			}
		}
	}
//更新 第一引数は列車のスピード
	public void UpdatePanta ( float speed )
	{
		if( mPanta != null )
		{
			for( int i = 0 ; i < mPanta.Length ; i ++ )
			{
				mPanta[ i ].UpdatePanta( speed ) ;
			}
		}
	}
	public	void	HideSperk()
	{
		if( mPanta != null )
		{
			for( int i = 0 ; i < mPanta.Length ; i ++ )
			{
				mPanta[ i ].HideSperk() ;
			}
		}
	}
}
