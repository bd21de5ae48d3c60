// Stand-in for the LensDirtiness image effect asset: the game only holds a reference to it
// (DustCamera.mLensDistance) and does its own lens-dirt pass; nothing is drawn.
using UnityEngine;

public class LensDirtiness : MonoBehaviour
{
}
