using UnityEngine;

[ExecuteInEditMode]
public class DustCamera : MonoBehaviour
{
	/// <summary>
	/// The cast values are passed to Blit as shader pass indices, so this order has to match the
	/// pass order in Hidden/LensDirtiness.
	/// </summary>
	private enum Pass
	{
		Threshold, Kawase, Compose, Gaussian,
	}

	public ParticleSystem[] mParticleList;
	// ---------------- Dust ----------------
	public RenderTexture	m_DustTex;
	public Camera			DustCam;
	public LensDirtiness    mLensDistance;

	// ---------------- Bloom ----------------
	private Shader	Shader_Dirtiness;
	private Material Material_Dirtiness;
	private int ScreenX = 1280;
	private int ScreenY = 720 ;

	public	bool ShowScreenControls;
	public	RenderTexture LensDistanceTex;

	public	bool SceneTintsBloom = true;
	public	int Iterations = 4;
	public	int Downsampling = 4;
	public	float gain = 1f;
	public	float threshold = 1f;
	public	float BloomSize = 5f;
	public	float Dirtiness = 1f;
	public	float BloomIntensity = 1f;
	public	Color BloomColor = Color.white;

	public MainCamera mMainCam;

	public void CreateRenderTx()
	{
		if(m_DustTex==null)
		{
			// The dust layer is rendered at half the screen size, e.g. 1920x1080 gives 960x540. It
			// is only made when missing, so a later change of screen size keeps the old size.
			m_DustTex = new RenderTexture(Screen.width / 2, Screen.height / 2, 0, RenderTextureFormat.ARGB32);
			m_DustTex.Create();
		}

		// This runs on every call, even when the texture already existed.
		DustCam.SetTargetBuffers(m_DustTex.colorBuffer, m_DustTex.depthBuffer);

		if(LensDistanceTex==null)
		{
			LensDistanceTex = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
			LensDistanceTex.Create();
		}
	}

	// Use this for initialization
	void OnEnable()
	{
		// Load effect files
		Shader_Dirtiness = Shader.Find("Hidden/LensDirtiness");
		if (Shader_Dirtiness == null)
		{
			Debug.Log("#ERROR# Hidden/LensDirtiness Shader not found");
		}
		Material_Dirtiness = new Material(Shader_Dirtiness);
		Material_Dirtiness.hideFlags = HideFlags.HideAndDontSave;
		SetKeyword();
	}

	private void SetKeyword()
	{
		if (!Material_Dirtiness) return;

		if (SceneTintsBloom)
			Material_Dirtiness.EnableKeyword("_SCENE_TINTS_BLOOM");
		else
			Material_Dirtiness.DisableKeyword("_SCENE_TINTS_BLOOM");
	}

	public void OnPostRender()
	{
		// Nothing is drawn until CreateRenderTx has made both textures, because OnEnable does not
		// create them.
		if (LensDistanceTex == null || m_DustTex==null)
		{
			return;
		}

		// The compose pass at the end writes back into m_colorTex, so the frame is first copied
		// out and read from here.
		Graphics.Blit(mMainCam.m_colorTex, LensDistanceTex);

		// Start rendering to the brightness pass

		RenderTexture SourceRT = LensDistanceTex;
		// These are overwritten from the source every frame. The 1280x720 start values only hold
		// until the first frame.
		ScreenX = SourceRT.width;
		ScreenY = SourceRT.height;
		int ChainWidth = ScreenX;
		int ChainHeight = ScreenY;

		Material_Dirtiness.SetFloat("_Gain", gain);
		Material_Dirtiness.SetFloat("_Threshold", threshold);
		Material_Dirtiness.SetFloat("_BloomIntensity",BloomIntensity);

		// Brightness pass. This filters out the darker portions of the image so that
		// only bright areas will bleed.

		RenderTexture Buffer = RenderTexture.GetTemporary(ScreenX, ScreenY, 0, SourceRT.format);
		Graphics.Blit(SourceRT, Buffer, Material_Dirtiness, (int)Pass.Threshold);

		// The chain we'll be using for the blur process.

		// We'll blur in realspace with incrementing distance to create the "glow"

		Material_Dirtiness.SetVector("_Offset", new Vector4(1.0f / ScreenX, 1.0f / ScreenY, 0.0f, 0.0f));

		// Integer halving, e.g. 1280x720 with Downsampling 4 gives 640x360, 320x180, 160x90,
		// 80x45. With 0 the loop is skipped and _Bloom is not set in this frame.
		for (int i = 1; i <= Downsampling; i++)
		{	// Downsampling moves between quality presets (0-4). This just means that
			// we're taking a smaller buffer each time - each time a division of 2 x 2.
			ChainWidth /= 2;
			ChainHeight /= 2;

			RenderTexture Temp = RenderTexture.GetTemporary(ChainWidth, ChainHeight, 0, SourceRT.format);
			Graphics.Blit(Buffer, Temp, Material_Dirtiness, (int)Pass.Kawase);//Kawase
			RenderTexture.ReleaseTemporary(Buffer);
			Buffer = Temp;

			// Iterations is the most important input, it's the amount of times we'd
			// like to re-blur the image for the effect, at each of the dimensions.
			for (int j = 1; j <= Iterations; j++)
			{
				// These determine the extra amount to blur.
				float width = (BloomSize + (float)j / Iterations) / ScreenX;
				float height = (BloomSize + (float)j / Iterations) / ScreenY;

				// Vertical. Our chain now is doing the blurring - we blur b each temporary
				// chain, then return to the original.
				RenderTexture New = RenderTexture.GetTemporary(ChainWidth, ChainHeight, 0, SourceRT.format);
				Material_Dirtiness.SetVector("_Offset", new Vector4(0.0f, height, 0.0f, 0.0f));
				Graphics.Blit(Temp, New, Material_Dirtiness, (int)Pass.Gaussian);
				RenderTexture.ReleaseTemporary(Temp);
				Temp = New;

				// Horizontal. Do the same thing, just letting each blurred size get applied.
				New = RenderTexture.GetTemporary(ChainWidth, ChainHeight, 0, SourceRT.format);
				Material_Dirtiness.SetVector("_Offset", new Vector4(width, 0.0f, 0.0f, 0.0f));
				Graphics.Blit(Temp, New, Material_Dirtiness, (int)Pass.Gaussian);
				RenderTexture.ReleaseTemporary(Temp);
				Temp = New;
			}

			// The texture Buffer pointed at was released inside the inner loop, so Buffer is moved
			// to the newest blur. That newest blur is the one released at the end.
			Buffer = Temp;
			Material_Dirtiness.SetTexture("_Bloom", Temp);
		}

		Material_Dirtiness.SetFloat("_Dirtiness",Dirtiness);
		Material_Dirtiness.SetColor("_BloomColor",BloomColor);
		Material_Dirtiness.SetTexture("_DirtinessTexture", m_DustTex);

		// This is where we compose or base sample and the bloomed version to return
		// in the framebuffer.
		Graphics.Blit(SourceRT, mMainCam.m_colorTex, Material_Dirtiness, (int)Pass.Compose);
		// The bloom texture bound as _Bloom is released only after the compose pass has read it.
		RenderTexture.ReleaseTemporary(Buffer);
	}
}
