/*
 * Turns fog off while this camera renders and restores it afterwards from the game manager's IsFog
 * setting.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SkyObjectCam : ClassBase
{
	public MeshRenderer SkyBlackBox;

	void Awake () {
		if(Mgr == null)
		{
			SetGameMgr( cGameMgr.Instance );
		}
	}

	void OnPreRender()
	{
		RenderSettings.fog = false;
	}

	void OnPostRender()
	{
		RenderSettings.fog = Mgr.IsFog;
	}
}
