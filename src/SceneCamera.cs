/*
 * Renders a secondary camera into a texture shown on a UI canvas, optionally cut through a mask
 * image, and tints it with blended color and alpha. The camera position and its look-at point each
 * blend from a start Transform to an end Transform, scaled by a cInter progress value. Update
 * advances the tint, then the position, then the target, and finally applies both to the camera.
 * The position and target updates do nothing while the camera is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

//シーン中の、カメラ追加
public class SceneCamera : MonoBehaviour {

	[Header("カメラ座標")]
	public Transform CamPos1;
	public Transform CamPos2;
	[Header("ターゲット座標")]
	public Transform Target1;
	public Transform Target2;

	[Header("現在の座標")]
	public Transform NowCamPos;
	public Transform NowTargetPos;

	[Header("描画キャンバス")]
	public Canvas mCanbus;
	public Camera RenderCam;
	public RenderTexture RenderTx;

	/// <summary>
	/// Set when any tint blend is still running, and cleared once the image colors have been
	/// reapplied.
	/// </summary>
	bool IsUpdateScene;
	public RawImage NoMaskTx;
	public RawImage UseMaskTx;
	public RawImage MaskImg;
	public Mask MaskScript;

	[Header("デバッグパラメーター")]
	public bool IsDebugView;//0～1で見るかどうかだけ
	public bool TransFormUpdate;
	[Range(0,1)]
	public float DebugPosPer;//デバッグ位置格納
	[Range(0,1)]
	public float DebugTargetPer;//デバッグ位置格納
	public cInter.eInter DebugCamInter;//カメラ用 
	public cInter.eInter DebugTargetInter;//target用


	public cInter3D SceneRGB = new cInter3D();
	public cInter SceneAlpha = new cInter();
	cInter TargetPer = new cInter();
	cInter CamPer = new cInter();
	cInter MaskAlpha = new cInter();
	cInter MaskSizeX = new cInter();
	cInter MaskSizeY = new cInter();
	Vector3 Sub;
	Vector3 MathSub;

	void Awake()
	{
		NoMaskTx.gameObject.SetActive(true);
		MaskImg.gameObject.SetActive(false);

		CreateRenderTx();
		SceneRGB.Set(new Vector3(1,1,1));
		SceneAlpha.Set(0);
		MaskAlpha.Set(1);

		SetImageColor();
	}

	public void CreateRenderTx()
	{
		// Runs once; later calls keep the existing texture, so a screen resize does not recreate
		// it.
		if(RenderTx != null) return;

		RenderTx = new RenderTexture(Screen.width,Screen.height,24);
		RenderCam.targetTexture = RenderTx;
		RenderCam.enabled = false;

		NoMaskTx.texture = RenderTx;
		RectTransform tx_rect = NoMaskTx.GetComponent<RectTransform>();
		// The texture takes the RawImage's rect size; for example, a 1280x720 rect gives a
		// 1280x720 texture instead of the screen size.
		NoMaskTx.texture.width = (int)tx_rect.rect.width;
		NoMaskTx.texture.height = (int)tx_rect.rect.height;
	}

	public void SetImageColor()
	{
		// When masking is active, only the masked image gets the tint, and the unmasked one is
		// made fully transparent.
		if(UseMaskTx.texture != null)
		{
			UseMaskTx.color = new Color(SceneRGB.Get_X(),SceneRGB.Get_Y(),SceneRGB.Get_Z(),SceneAlpha.Get());
			NoMaskTx.color = new Color(0,0,0,0);
		}
		else
		{
			//マスク画像が指定されていないなら、ノーマスクをターゲットへ
			NoMaskTx.color = new Color(SceneRGB.Get_X(),SceneRGB.Get_Y(),SceneRGB.Get_Z(),SceneAlpha.Get());
		}
	}


	//指定マスクのアルファ。普通はdefaultで使用
	public void SetMaskAlpha(cInter.eInter inter,float to,float t)
	{
		MaskAlpha.Set(inter,to,t);
		MaskImg.color = new Color(1,1,1,MaskAlpha.Get());
	}

	public void SetMaskFlg(Texture ma)
	{
		MaskImg.texture = ma;

		// With a mask, the render texture moves to UseMaskTx under the mask image. Without one, it
		// goes back to NoMaskTx and UseMaskTx is cleared, so SetImageColor tints NoMaskTx again.
		if(MaskImg.texture != null)
		{
			NoMaskTx.gameObject.SetActive(false);
			MaskImg.gameObject.SetActive(true);
			UseMaskTx.texture = RenderTx;
		}
		else
		{	
			NoMaskTx.gameObject.SetActive(true);
			NoMaskTx.texture = RenderTx;
			UseMaskTx.texture = null;
			MaskImg.gameObject.SetActive(false);
		}
	}

	public void SetSkyBox(Skybox sky_box)
	{
		Skybox sky1 = RenderCam.GetComponent<Skybox>();
		sky1.material = sky_box.material;
	}

	public void SetActiveFlg(bool flg)
	{
		RenderCam.enabled = flg;
	}

	//カメラビューをそのまま使用する場合に呼ぶ
	public void CamStart(Vector3 campos,Vector3 target)
	{
		CamPos1.position = campos;
		Target1.position = target;

		CamPos2.position = campos;
		Target2.position = target;

		CamPer.Set(0);
		TargetPer.Set(0);

		MoveCam(cInter.eInter.eFlat,0,campos);
		MoveTarget(cInter.eInter.eFlat,0,target);
		UpDateCam();

		RenderCam.enabled = true;
	}

	//カメラセットやで
	public void SetCam(cInter.eInter inter,float time,Transform cam1,Transform cam2)
	{
		RenderCam.enabled = true;

		CamPos1.position = cam1.position;
		CamPos2.position = cam2.position;
		CamPer.Set(inter,0,1,time);
		UpdateCamPos();
	}

	//移動しまっせ
	public void MoveCam(cInter.eInter inter,float time,Vector3 to_pos)
	{
		RenderCam.enabled = true;

		// The blend starts from the camera's current position, so a move begun mid-blend carries
		// on without a jump.
		CamPos1.position = NowCamPos.position;
		CamPos2.position = to_pos;
		CamPer.Set(inter,0,1,time);
		UpdateCamPos();
	}

	public void SetTarget(cInter.eInter inter,float time,Transform target1,Transform target2)
	{
		RenderCam.enabled = true;

		Target1.position = target1.position;
		Target2.position = target2.position;
		TargetPer.Set(inter,0,1,time);
		UpdateTarget();
	}

	//移動しまっせ
	public void MoveTarget(cInter.eInter inter,float time,Vector3 to_target)
	{
		RenderCam.enabled = true;
		
		Target1.position = NowTargetPos.position;
		Target2.position = to_target;
		TargetPer.Set(inter,0,1,time);
		UpdateTarget();
	}

	void UpdateCamPos()
	{
		if(RenderCam.enabled == false) return;
		// Once the blend has stopped, the position snaps to the end point. In debug view this is
		// skipped, so the slider value is always applied.
		if(IsDebugView == false)
		{
			if(CamPer.IsStop())
			{
				NowCamPos.position = CamPos2.position;
				return;
			}
		}

		// Unscaled time keeps the blend moving when Time.timeScale is 0 or slowed.
		CamPer.UpDate(Time.unscaledDeltaTime);

		Sub = CamPos2.position - CamPos1.position;

		if(IsDebugView)
		{
			float debugt = CamPer.GetPer(DebugPosPer);

			MathSub = new Vector3(Sub.x * debugt,Sub.y * debugt,Sub.z * debugt);
		}
		else
		{
			MathSub = new Vector3(Sub.x * CamPer.Get(),Sub.y * CamPer.Get(),Sub.z * CamPer.Get());
		}

		// The result is start plus the offset scaled by progress; for example, start (0,0,0), end
		// (10,0,0) and progress 0.3 give (3,0,0).
		NowCamPos.position = CamPos1.position + MathSub;
	}

	void UpdateTarget()
	{
		if(RenderCam.enabled == false) return;
		if(IsDebugView == false)
		{
			if(TargetPer.IsStop())
			{
				NowTargetPos.position = Target2.position;
				return;
			}
		}

		TargetPer.UpDate(Time.unscaledDeltaTime);

		Sub = Target2.position - Target1.position;

		if(IsDebugView)
		{
			float debugt = TargetPer.GetPer(DebugTargetPer);

			MathSub = new Vector3(Sub.x * debugt,Sub.y * debugt,Sub.z * debugt);
		}
		else
		{
			MathSub = new Vector3(Sub.x * TargetPer.Get(),Sub.y * TargetPer.Get(),Sub.z * TargetPer.Get());
		}

		NowTargetPos.position = Target1.position + MathSub;
	}

	void UpDateCam()
	{
		RenderCam.transform.position = NowCamPos.position;
		RenderCam.transform.LookAt(NowTargetPos.position);
	}

	void Update()
	{
		if(TransFormUpdate)
		{
			// Cleared at once, so one inspector toggle restarts both blends just once, each
			// lasting 1 second with the debug curves.
			TransFormUpdate = false;
			CamPer.Set(DebugCamInter,0,1,1);
			TargetPer.Set(DebugTargetInter,0,1,1);
		}

		UpdateSceneImage();
		UpdateCamPos();
		UpdateTarget();
		UpDateCam();
	}

	//シーン変化の更新
	void UpdateSceneImage()
	{
		if(SceneAlpha.IsStop() == false)
		{
			IsUpdateScene = true;
			SceneAlpha.UpDate(Time.unscaledDeltaTime);
		}

		if(SceneRGB.IsStop() == false)
		{
			IsUpdateScene = true;
			SceneRGB.UpDate(Time.unscaledDeltaTime);
		}
		
		if(MaskAlpha.IsStop() == false)
		{
			MaskAlpha.UpDate(Time.unscaledDeltaTime);
			MaskImg.color = new Color(1,1,1,MaskAlpha.Get());
		}

		if(IsUpdateScene)
		{
			IsUpdateScene = false;
			SetImageColor();
		}
	}

	public void SceneMgrTxColor(Color col,cInter.eInter inter,float t)
	{
		// RGB and alpha blend separately but share the same curve and duration. SetImageColor
		// shows the current values now, and UpdateSceneImage carries the blend forward.
		SceneRGB.Set(inter,new Vector3(col.r,col.g,col.b),t);
		SceneAlpha.Set(inter,col.a,t);
		SetImageColor();
	}

	public void SwapOrder(Canvas canbas)
	{
		// Exchanges the two sorting orders (for example, 5 and 10 become 10 and 5), so the two
		// canvases swap which one draws on top.
		int order = canbas.sortingOrder;
		canbas.sortingOrder = mCanbus.sortingOrder;
		mCanbus.sortingOrder = order;
	}	
}
