// Stand-in for NGUI's UIRoot (NGUI asset): the top of an NGUI hierarchy. The game only holds a
// reference to it (cGameMgr.mUIRoot); screen scaling is not modelled.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
