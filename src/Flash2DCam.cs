using UnityEngine;

public class Flash2DCam : MonoBehaviour {
	
	public MainCamera	mMainCamera;
	public Camera		mCam;
	
	RenderTexture r;
	/// <summary>
	/// The camera renders straight into the given texture's color and depth buffers.
	/// </summary>
	public void CreateRenderTx(RenderTexture last_tex)
	{
		r = last_tex;
		mCam.SetTargetBuffers(last_tex.colorBuffer, last_tex.depthBuffer);
	}

	void OnPreRender()
	{
		if(r == null){ return; }
		
		// Copies the main camera's color into the target first, so this camera draws on top of the
		// finished frame.
		Graphics.Blit(mMainCamera.m_colorTex,r);
	}
}
