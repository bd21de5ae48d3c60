/*
 * Spawns four fire prefabs under the model's fire attachment points and initialises their
 * TrackFire components. RainParticle is only stored here.
 */
using UnityEngine;

public class TrackMdlData : MonoBehaviour
{
	public Transform[] FireTree;
	public TrackFire[] FireMesh;
	public ParticleSystem[] RainParticle;

	public void Create()
	{
		if(FireTree == null || FireTree.Length <= 0)
		{
			Debug.LogError( "NoFireTree!!" );
			return;
		}

		//FIRE左
		TrackFirePrefab l1 = GameObject.Instantiate( cGameMgr.Instance.TrackFire_L );
		cGameMgr.Instance.ChangeParent( FireTree[0], l1.transform ); l1.gameObject.SetActive( true );
		TrackFirePrefab l2 = GameObject.Instantiate( cGameMgr.Instance.TrackFire_L );
		cGameMgr.Instance.ChangeParent( FireTree[1], l2.transform ); l2.gameObject.SetActive( true );
		//FIRE右
		TrackFirePrefab r1 = GameObject.Instantiate( cGameMgr.Instance.TrackFire_R );
		cGameMgr.Instance.ChangeParent( FireTree[2], r1.transform ); r1.gameObject.SetActive( true );
		TrackFirePrefab r2 = GameObject.Instantiate( cGameMgr.Instance.TrackFire_R );
		cGameMgr.Instance.ChangeParent( FireTree[3], r2.transform ); r2.gameObject.SetActive( true );

		// FireMesh is rebuilt on every call in left, left, right, right order. Init runs only
		// after each prefab has been parented and activated.
		FireMesh = new TrackFire[4];
		FireMesh[0] = l1.mTrackFire;
		FireMesh[1] = l2.mTrackFire;
		FireMesh[2] = r1.mTrackFire;
		FireMesh[3] = r2.mTrackFire;
		for(int i=0;i<FireMesh.Length;i++)
		{
			FireMesh[i].Init();
		}
	}
}
