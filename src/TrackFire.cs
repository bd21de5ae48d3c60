/*
 * Drives a wheel fire effect. UpdateFire sizes the particles from two intensity factors and
 * restarts three interpolators (scale, Y rotation and Z rotation) toward new random targets when
 * they stop. LateUpdate then applies their current values to the transform. Init must run first,
 * because it caches the emission module and start curves that UpdateFire and Hide use.
 */
using UnityEngine;

public class TrackFire : MonoBehaviour
{
	public bool IsLeft;
	public ParticleSystem FireParticle;
	public ParticleSystem.MinMaxCurve mmcarv;
	public ParticleSystem.MinMaxCurve mscarv;
	public ParticleSystem.EmissionModule em;

	public ParticleSystem WorldFireParticle;

	public Material[] FireUV;
	public MeshRenderer mMesh;

	cInter FireRotY = new cInter();
	cInter FireRotZ = new cInter();
	cInter3D WheelFire = new cInter3D();
	Vector3 FireScale;

	public bool IsDebug;

	public void Hide()
	{
		mMesh.enabled = false;
		em.enabled = false;
	}

	public void UpdateFire( float t, float per, float xy_per )
	{
		// The first update after Hide turns the mesh back on, restarts the particle system if it
		// has stopped, and re-enables emission.
		if(!mMesh.enabled)
		{
			mMesh.enabled = true;
			if(!FireParticle.isPlaying)
			{
				FireParticle.Play();
			}
			em.enabled = true;
		}

		// Start size is 0.02 × per × xy_per, capped at 0.02. For example, per 2 and xy_per 1 give
		// 0.04, which is cut to 0.02. Start speed, 45 × per × xy_per, has no cap.
		mmcarv.constant = 0.02f * per * xy_per;
		if( mmcarv.constant > 0.02f )
		{
			mmcarv.constant = 0.02f;
		}
		mscarv.constant = per * xy_per * 45;
		// The curves are copies: they take effect once written back to the particle's main module.
		ParticleSystem.MainModule main = FireParticle.main;
		main.startSize = mmcarv;
		main.startSpeed = mscarv;

		//縦伸縮
		WheelFire.UpDate( t );
		if( WheelFire.IsStop() )
		{
			// Each axis gets a random factor from 0.8 to 1.5, scaled by per. The x and y axes are
			// also scaled by xy_per.
			FireScale.Set( Random.Range( 0.8f, 1.5f ), Random.Range( 0.8f, 1.5f ), Random.Range( 0.8f, 1.5f ) );
			FireScale *= per;
			if(xy_per != 1)
			{
				FireScale.x *= xy_per;
				FireScale.y *= xy_per;
			}
			WheelFire.Set( cInter.eInter.eSub, FireScale, Random.Range( 0.3f, 0.5f ) );
		}

		//横回転
		FireRotY.UpDate( t );
		if(FireRotY.IsStop())
		{
			// Left fires lean to positive Y angles of up to 30 degrees, and right fires to the
			// matching negative angles.
			if(IsLeft)
			{
				FireRotY.Set( cInter.eInter.eSub, Random.Range( 0f, 30f ), Random.Range( 55f, 65f ) );
			}
			else
			{
				FireRotY.Set( cInter.eInter.eSub, -Random.Range( 0f, 30f ), Random.Range( 55f, 65f ) );
			}
		}

		//横回転
		FireRotZ.UpDate( t );
		if(FireRotZ.IsStop())
		{
			FireRotZ.Set( cInter.eInter.eSub, Random.Range( 0f, 15f ), Random.Range( 15f, 25f ) );
		}
	}

	public void UpdateUV( Vector2 offset )
	{
		for(int i=0;i<FireUV.Length;i++)
		{
			FireUV[i].SetTextureOffset( "_MainTex", offset );
		}
	}

	public void ShowWorldFire()
	{
		WorldFireParticle.Play();
	}

	public void Init()
	{
		if(mMesh != null)
		{
			// Reading materials gives per-renderer copies, so the offsets set through UpdateUV
			// affect only this mesh. The array is then assigned back.
			FireUV = mMesh.materials;
			UpdateUV( Vector2.zero );
			mMesh.materials = FireUV;
		}

		// The emission module is a handle onto the particle system, so later changes to em.enabled
		// act on the system directly.
		em = FireParticle.emission;
		mmcarv = FireParticle.main.startSize;
		mscarv = FireParticle.main.startSpeed;
	}

	void LateUpdate()
	{
		transform.localRotation = Quaternion.Euler( 0, FireRotY.Get(), FireRotZ.Get() );
		transform.localScale = WheelFire.Get();
	}
}
