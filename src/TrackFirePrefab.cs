/*
 * Holds the TrackFire component on a fire prefab so that instantiated copies can reach it.
 */
using UnityEngine;

public class TrackFirePrefab : MonoBehaviour
{
	public TrackFire mTrackFire;
}
