/*
 * Reads the bone transforms from a SkinnedMeshRenderer, using this object's own renderer when none
 * is assigned, and can give the same bones to a second renderer.
 */
using UnityEngine;

public class SkiningMeshInfo : MonoBehaviour
{
	public SkinnedMeshRenderer parent;
	public SkinnedMeshRenderer to;

	public Transform[] BoneList;

	void _GetBone()
	{
		if(parent == null)
		{
			parent = this.GetComponent<SkinnedMeshRenderer>();
		}
		if(parent == null) { return; }
		BoneList = parent.bones;
	}

	void _CopyBone()
	{
		if(to == null) { return; }
		to.bones = parent.bones;
	}
}
