/*
 * Drives a light flare on screen. A LightCamera sets ScreenPos and then calls UpdateLightTex each
 * frame. That call hides everything outside the tCamDir angle window, steps a two-part fade of the
 * light power, and pushes screen UV, colour and rotation into each FlashObjectData. An optional
 * LineRenderer draws a reflection that fades with camera distance. ShowLight and HideLight restart
 * the fade, and SetUp passes the LightCamera whose texture the reflection material reads.
 */
using UnityEngine;

public class FlashObject : MonoBehaviour {

	public Color ObjectColor = Color.white;			//オブジェクトの特徴色
	public Vector3 ScreenPos = Vector3.zero;		//スクリーンいちXYZ＝ZはDepth
	public FlashObjectData[] FlashList;
	public Vector3 TexUV;							//テクスチャアクセス用位置
	public Color RefColor;

	public LineRenderer		Ref;					// 反射レイ
	public int PixelSizeX = 2;
	public int PixelSizeY = 2;
	public float RenderSubLength = 100;
	public float SizeLength = 100;
	public float AnglePer = 3;						//角度当たりの定数
	public float WaitTime = 0;						//待機カウント
	
	public Vector3 Sub = Vector3.zero;				//実行用一時アクセス
	LightCamera RenderCam;							//描画を行うカメラ
	/// <summary>
	/// ShowLight and HideLight fill two segments: from the current power up to 1.1, then down to 1
	/// or 0.
	/// </summary>
	cListInter	LightPow = new cListInter();
	Color base_col = Color.white;
	
	public Vector3 CamEye = new Vector3(0,-3,0);	//反射を見るカメラのズレ
	public float DrawDisTance = 500f;				//どこまで描画するか
	public VolLight mVolLight;
	
	void Awake () {
		if(Ref != null)
		{
			Color start_col = RefColor;
			start_col.a = 0;
			Ref.material.SetColor(Define.Shader_TintColor, start_col);
			Ref.SetPosition(0,transform.position);
			Ref.SetPosition(1,transform.position);
		}
		
		// Starts at full power with both segments holding 1.
		LightPow.Create(2);
		LightPow.Set(0,1.0f);
		LightPow.Set(1,1.0f);
		LightPow.SetEnd();
	}
	
	public void SetUp(LightCamera p)
	{
		RenderCam = p;
		if(Ref != null)
		{
			Ref.material.SetTexture(Define.Shader_RenderTex,RenderCam.m_LightCamColorTex);
		}
	}

	[Button("show_light","点灯")]
	public int show_l;
	[Button("hide_light","消灯")]
	public int hide_l;
	
	void show_light()
	{
		ShowLight(0.5f);
	}

	void hide_light()
	{
		HideLight(0.5f);
	}
	
	/// <summary>
	/// Each segment takes half of t; e.g. t = 0.5 rises from the current power to 1.1 over 0.25,
	/// then settles to 1 over 0.25. Skipped when GetLast already reports 1 or more.
	/// </summary>
	public void ShowLight(float t)
	{
		if(LightPow.GetLast() >= 1)
		{
			return;
		}
		float p = LightPow.Get();
		LightPow.Set(0,cInter.eInter.eAdd,p,1.1f,t/2);
		LightPow.Set(1,cInter.eInter.eSub,1.1f,1.0f,t/2);
		LightPow.ReStart();
	}
	
	/// <summary>
	/// Same overshoot to 1.1 before falling to 0; skipped when GetLast is already 0 or below.
	/// </summary>
	public void HideLight(float t)
	{
		if(LightPow.GetLast() <= 0)
		{
			return;
		}

		float p = LightPow.Get();
		LightPow.Set(0,cInter.eInter.eAdd,p,1.1f,t/2);
		LightPow.Set(1,cInter.eInter.eSub,1.1f,0,t/2);
		LightPow.ReStart();
	}

	public void UpdateLightTex(Vector3 cam_pos)
	{
	
		if(!gameObject.activeInHierarchy)
		{
			return;
		}
		// Zero or negative depth from WorldToScreenPoint means the light is behind the camera, so
		// the reflection offset is cleared and nothing else updates.
		if(ScreenPos.z <= 0 || float.IsInfinity(ScreenPos.z))
		{
			Sub = Vector3.zero;
			return;
		}

		if(tCamDir != null)
		{
			tCamDir.LookAt(cam_pos);
			angle_x = tCamDir.localRotation.eulerAngles.x;
			angle_y = tCamDir.localRotation.eulerAngles.y;
			// Euler angles come back in 0..360; folding them to -180..180 makes the window test
			// symmetric, e.g. 350 becomes -10.
			if(angle_x > 180f)
			{
				angle_x -= 360f;
			}
			if(angle_y > 180f)
			{
				angle_y -= 360f;
			}
			// Outside the ±AngleXY window all flares and the reflection are deactivated and the
			// rest of the update is skipped.
			if(angle_x >= AngleXY.x || angle_x <= -AngleXY.x
			|| angle_y >= AngleXY.y || angle_y <= -AngleXY.y)
			{
				if(Ref != null) Ref.gameObject.SetActive(false);
				for(int j = 0;j < FlashList.Length;j++)
				{
					FlashList[j].gameObject.SetActive(false);
				}
				return;
			}
			else
			{
				if(Ref != null) Ref.gameObject.SetActive(true);
				for(int j = 0;j < FlashList.Length;j++)
				{
					FlashList[j].gameObject.SetActive(true);
				}
			}
		}
		// Power is stepped by the manager's update time and forwarded to the flares and volume
		// light only while the fade is running.
		if(!LightPow.IsEnd())
		{
			LightPow.UpDate(cGameMgr.Instance.MgrUpdate);
			for(int j = 0;j < FlashList.Length;j++)
			{
				FlashList[j].SetLightPow(LightPow.Get());
			}
			if(mVolLight != null)
			{
				mVolLight.SetLightPow(LightPow.Get());
			}
		}
		// Normalised screen position, e.g. x = 960 on a 1920-wide screen gives 0.5; it becomes the
		// texture position of each flare and of the reflection.
		TexUV.x = ScreenPos.x/Screen.width;
		TexUV.y = ScreenPos.y/Screen.height;
		for(int i = 0;i < FlashList.Length;i++)
		{
			if(FlashList[i].IsLengthRot)
			{
				// Roll grows with depth: with AnglePer 3, a light 30 units away rolls 90 degrees.
				FlashList[i].Rot.localRotation = Quaternion.Euler(0,0,ScreenPos.z*AnglePer);
			}
			base_col = FlashList[i].BaseColor;
			FlashList[i].BaseColor = base_col;
			FlashList[i].ScreenUV = TexUV;
			FlashList[i].UpdateFlash();
		}
		if(Ref != null)
		{
			distance = Vector3.Distance(cam_pos,transform.position);
			if(distance > DrawDisTance)
			{
				RefColor.a = 0;
			}
			else
			{
				// Alpha falls linearly to zero at DrawDisTance and is capped at 0.5; e.g. 250 of
				// 500 units at power 1 gives 0.25.
				RefColor.a = Mathf.Clamp((1-distance/DrawDisTance)*LightPow.Get()*0.5f,0,0.5f);
			}
			Ref.material.SetVector(Define.Shader_TexPos, TexUV);
			Ref.material.SetColor(Define.Shader_TintColor, RefColor);
			if(RefColor.a > 0)
			{
				// The start point sits at camera height but never less than one unit below the
				// light; e.g. light at y 10 and camera at y 2 give Sub.y -8, while a camera above
				// the light gives -1.
				Sub.y = -(transform.position.y - cam_pos.y);
				if(Sub.y > -1)
				{
					Sub.y = -1;
				}
				Ref.SetPosition(0,transform.position+Sub);
				Ref.SetPosition(1,cam_pos+CamEye);
			}
		}
	}
	float angle_x=0;
	float angle_y=0;
	public Transform tCamDir;
	public Vector2 AngleXY;
	public float distance = 500f;
}
