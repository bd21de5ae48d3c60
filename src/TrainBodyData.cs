/*
 * Holds one train car's body-side effects (rain, fire, lights, wipers, windows, trails) and drives
 * them for the TrainOrg that owns it. Setup runs in a set order. InitTrainBodyData or SetMenuMode
 * calls SetOrg, which binds the org, the sound source and the tracks and turns the colliders off.
 * It then calls InitMat, which caches each material's base colors and sets is_init.
 * TrainOrgCreateComp later turns the colliders back on and wires the rain-splash callback. Each
 * frame, UpdateProc advances the LightPow, InLightPow and DriverCamPer interpolators and rescales
 * the cached base values from them, while LateUpdateProc steps the wipers, windows, trails and
 * light objects; rain also switches on or off when the car enters the next queued mRainBound area.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TrainBodyData : MonoBehaviour {
	public float fBodyOffset = -2f;
	public cGameMgr mMgr;

	[Tooltip("Body側に付けた色を変更するコンポーネント")]
	public ChangeMeshTex[] MeshTexList;
	[Tooltip("ワイパーのコンポーネント")]
	public Wiper[] WiperList;
	[Tooltip("窓部分のコンポーネント")]
	public TrainWindow[] TrainWindowList;

	[System.NonSerialized]
	public float RainRate = 0;
	[Tooltip("屋根部分の雨のパーティクル")]
	public ParticleSystem[] BodyTopRain;
	/// <summary>
	/// Base emission per second for each BodyTopRain entry, matched by index, so it must be at
	/// least as long as BodyTopRain; YaneRainRate pairs with YaneRain the same way.
	/// </summary>
	public float[] BodyTopRainRate;
	[Tooltip("ひさし部分の雨のパーティクル")]
	public ParticleSystem[] YaneRain;
	public float[] YaneRainRate;

	[Tooltip("Body部分に当たったパーティクル")]
	public ParticleSystem BodyHitParticle;
	[Tooltip("Body部分が燃える処理")]
	public BodyFireParticleEntity BodyFireParticle;

	/// <summary>
	/// Unity emission modules are struct handles that write through to their particle system, so
	/// these stored copies still switch the fire on and off. They are filled only when
	/// InitTrainBodyData instantiates the fire particle.
	/// </summary>
	public ParticleSystem.EmissionModule body_fire_em;
	public ParticleSystem.EmissionModule body_fire_child_em;

	public Vector3 FireRot;

	[Tooltip("D37=714時の火災エフェクト")]
	public GameObject D37_Decal;
	public ParticleSystem D37_Smoke;

	[Tooltip("D37=1249時の火災エフェクト")]
	public GameObject D39_Decal;
	public ParticleSystem D39_Smoke;
	public Transform FireTree;
	public bool IsD39Fire = false;
	public Light FireLight;

	[Tooltip("ヘッドライトの光るオブジェクト")]
	public Holo FrontHolo;
	[Tooltip("テールライトの光るオブジェクト")]
	public Holo BackHolo;
	[Tooltip("前の副標")]
	public Holo FrontRen;
	[Tooltip("後ろの副標")]
	public Holo BackRen;
	[Tooltip("前の鉄仮面 左")]
	public Holo FrontL_Hose;
	[Tooltip("前の鉄仮面 右")]
	public Holo FrontR_Hose;
	[Tooltip("後ろの鉄仮面 左")]
	public Holo BackL_Hose;
	[Tooltip("後ろの鉄仮面 右")]
	public Holo BackR_Hose;

	[Tooltip("車輪の雨はね")]
	public ObjLengthMgr RainSplush;
	public Transform RainSplushTransform;
	/// <summary>
	/// When set, TrainOrgCreateComp routes its hits to RainSplashHit.
	/// </summary>
	public ObjLengthChecker mRainSplushChecker;

	public Transform BodyOffset;
	public float FJOffset;
	public float BJOffset;
	public float PantaOffset;

	[Tooltip("通常時にFade光の光る内側部分のオブジェクト")]
	public MeshRenderer[] InLightObject;
	/// <summary>
	/// InitMat fills this with every material of every InLightObject in order, so index i matches
	/// InLightEmission[i].
	/// </summary>
	public List<Material> InLightMat = new List<Material>();
	[System.NonSerialized]
	public Color[] InLightEmission;
	[Tooltip("ライトを消灯させる")]
	public GameObject[] LightObject;
	[Tooltip("点滅ライトを点滅させる")]
	public FlashObject[] mFlashObject;
	public List<SpriteRenderer> FlashSprite = new List<SpriteRenderer>();
	[Tooltip("ライトオンオフ用のスポットライト")]
	public Light[] LightList;
	[System.NonSerialized]
	public float[] LightListPow;
	[Tooltip("フェードの光部分")]
	public MeshRenderer[] VolumeLight;
	[System.NonSerialized]
	public Material[] VolumeLightMat;
	[System.NonSerialized]
	public Color[] VolLightColor;
	//Light途中から用
	[Tooltip("ライトオンオフ用のメッシュと発光カラー")]
	public MeshRenderer[] OutLightMesh;
	[Tooltip("")]
	public int[] MatIndex;
	public Material[] OutLightMat;
	public Color TailLightColor = Color.red;
	public Color[] LightEmission;

	[Tooltip("テールライトのツリー")]
	public GameObject[] TailLightTree;
	[Tooltip("過去のテールライトの線")]
	public TrailRenderer[] TailLight;
	[System.NonSerialized]
	public Material[] TailLightMat;
	//びゅおお用
	[Tooltip("テールライトのマテリアルユニットを１つづつ使うとき用")]
	public LocalTrail[] TailLightLocal;

	[Tooltip("Body部分に地続きになっているもの")]
	public TrainCollision[] ColList;
	
	/// <summary>
	/// Queue of rain areas; UpdateProc looks only at the head entry each frame.
	/// </summary>
	public List<EventChecker> mRainBound = new List<EventChecker>();

	[Tooltip("フェードでつける用光")]
	public cInter LightPow = new cInter();
	[Tooltip("通常の光")]
	public cInter InLightPow = new cInter();

	/// <summary>
	/// Set at the end of InitMat; it blocks a second InitMat or InitTrainBodyData and gates
	/// UpdateProc.
	/// </summary>
	bool is_init = false;

	[System.NonSerialized]
	public TrainOrg mTrainOrg;
	[System.NonSerialized]
	public TrainBody mBody;
	[System.NonSerialized]
	public AudioSource mBodyAudio;

	/// <summary>
	/// Builds the splash manager once; later calls keep the existing one and ignore cnt and target.
	/// </summary>
	public void CreateRainSplush( int cnt, ObjLengthChecker target )
	{
		if ( RainSplush != null ) {
			return;
		}
		RainSplush = new ObjLengthMgr();
		RainSplush.Create( cnt, target, RainSplushTransform );
	}

	public void StartRainSplush()
	{
		if ( RainSplush != null ) {
			RainSplush.IsAdd = true;
			// AddTime restarts at zero on each start.
			RainSplush.AddTime = 0.0f;
		}
	}

	public void EndRainSplush()
	{
		if ( RainSplush != null ) {
			RainSplush.IsAdd = false;
		}
	}

	/// <summary>
	/// Clearing the reference turns later StartRainSplush and EndRainSplush calls into no-ops.
	/// </summary>
	void OnDestroy()
	{
		RainSplush = null;
	}

	/// <summary>
	/// Eases the inner light strength toward p over t; UpdateProc reads it back through
	/// UpdateInLightColor.
	/// </summary>
	public void SetInLight( float p, float t )
	{
		InLightPow.Set( cInter.eInter.eSub, p, t );
	}

	public void SetLight( float p, float t )
	{
		LightPow.Set( cInter.eInter.eSub, p, t );
	}


	/// <summary>
	/// Must run once per body, since a second call logs an error and returns. Hit and fire
	/// particles come from the manager's prefabs only when none was assigned, and are parented
	/// under this body.
	/// </summary>
	public virtual void InitTrainBodyData( TrainOrg p )
	{
		if ( is_init == true ) {
			Debug.LogError( "InitTrainBodyData!!" );
			return;
		}
		SetOrg( p );
		InitMat();
		if ( BodyHitParticle == null ) {
			BodyHitParticle = Instantiate( cGameMgr.Instance.BodyHitParticle );
			cGameMgr.Instance.ChangeParent( transform, BodyHitParticle.transform );
			BodyHitParticle.gameObject.SetActive( true );
		}
		if ( BodyFireParticle == null ) {
			BodyFireParticle = Instantiate( cGameMgr.Instance.BodyFireParticle );
			cGameMgr.Instance.ChangeParent( transform, BodyFireParticle.transform );
			body_fire_em = BodyFireParticle.MainParticle.emission;
			body_fire_child_em = BodyFireParticle.SubParticle.emission;
			BodyFireParticle.gameObject.SetActive( true );
			FireRot.y = 180.0f;
		}
	}

	public virtual void Remove()
	{
		
	}

	public void PlayFireParticle()
	{
		// Each system is started only if it is stopped, so repeated calls do not restart particles
		// already playing.
		if ( BodyFireParticle.MainParticle.isPlaying == false ) {
			BodyFireParticle.MainParticle.Play();
		}
		if ( BodyFireParticle.SubParticle.isPlaying == false ) {
			BodyFireParticle.SubParticle.Play();
		}
		body_fire_em.enabled = true;
		body_fire_child_em.enabled = true;
	}

	public void StopFireParticle()
	{
		// While the IsD39Fire fire is on, the body keeps burning. Only emission is turned off, so
		// particles already alive finish their lifetime.
		if ( IsD39Fire == true ) {
			return;
		}
		body_fire_em.enabled = false;
		body_fire_child_em.enabled = false;
	}

	public virtual void TrainOrgCreateComp()
	{
		if ( D37_Decal != null ) {
			D37_Decal.SetActive( false );
		}
		if ( D39_Decal != null ) {
			D39_Decal.SetActive( false );
		}
		DriverCamPer.Set();
		// Only the first car of the org (m_OrgNo 0) records the driver camera's rest position,
		// which UpdateDriverPos offsets from.
		if ( mBody.m_OrgNo == 0 ) {
			DriverCamPos = mBody.DriverCamPos.localPosition;
		}
		// SetOrg turned the colliders off; they come back once the org is fully built.
		SetCollider( true );
		for ( int i = 0; i < TailLightLocal.Length; i++ ) {
			cGameMgr.Instance.InitTransform( mTrainOrg.transform, TailLightLocal[ i ].transform );
		}
		mBody.m_Panta.CreateComp();
		if ( mRainSplushChecker != null ) {
			mRainSplushChecker.HitProc = RainSplashHit;
		}
	}

	public Vector3 DriverCamPos;

	/// <summary>
	/// Driver camera shift per unit of DriverCamPer: the _R value for positive values and the _L
	/// value for negative ones.
	/// </summary>
	public float DriverCamAddX_L = 0.3f;
	public float DriverCamAddX_R = 1.0f;
	[ System.NonSerialized ]
	public cInter DriverCamPer = new cInter();

	void RainSplashHit( ObjLength p )
	{
		// Strongest window rain, which also sets the wiper tail time to 0.25 through
		// SetWindowRain.
		SetWindowRain( 3 );
		// The hit sound is throttled through the org's shared timer: it plays only once that timer
		// is at or below zero, then the timer restarts at a random 1.5 to 2.0.
		if ( mTrainOrg.RainHitSoundTime <= 0.0f ) {
			mTrainOrg.PlayRainHit( 0 );
			mTrainOrg.RainHitSoundTime = UnityEngine.Random.Range( 1.5f, 2.0f );
		}
	}

	/// <summary>
	/// Reads mBody.m_Track, so mBody must be assigned before this runs. Rain is reset to zero and
	/// every rain particle is stopped, so a reused body starts dry.
	/// </summary>
	public void SetOrg( TrainOrg org )
	{
		mTrainOrg = org;
		mMgr = org.Mgr;
		// The car's own sound source (on a child of the model), handed to the tracks below.
		mBodyAudio = GetComponentInChildren<AudioSource>();
		RainRate = 0.0f;
		for ( int i = 0; i < BodyTopRain.Length; i++ ) {
			BodyTopRain[ i ].Stop();
		}
		for ( int i = 0; i < YaneRain.Length; i++ ) {
			YaneRain[ i ].Stop();
		}
		for ( int i = 0; i < mBody.m_Track.Length; i++ ) {
			mBody.m_Track[ i ].BodySound = mBodyAudio;
			for ( int j = 0; j < mBody.m_Track[ i ].mTrackMdlData.RainParticle.Length;j++ ) {
				mBody.m_Track[ i ].mTrackMdlData.RainParticle[ j ].Stop();
			}
		}
		// The colliders stay off until TrainOrgCreateComp.
		SetCollider( false );
	}

	public void SetCollider( bool flg )
	{
		for ( int i = 0; i < ColList.Length; i++ ) {
			// Assigning ParentBody is what lets each TrainCollision forward contacts to this car's
			// body.
			ColList[ i ].ParentBody = mBody;
			ColList[ i ].gameObject.SetActive( flg );
		}
	}

	//どのみち編成の作りなおし
	public void InitMat()
	{
		if ( is_init == true ) {
			Debug.LogError( "InitMat!!" );
			return;
		}
		// Both start at full strength, so the cached colors are applied unscaled until a SetLight
		// or SetInLight call.
		LightPow.Set( 1.0f );
		InLightPow.Set( 1.0f );
		SetShowTailLight( false );
		for ( int i = 0; i < WiperList.Length; i++ ) {
			WiperList[ i ].CreateWiper( this );
		}
		for ( int i = 0; i < InLightObject.Length; i++ ) {
			// Renderer.materials returns per-renderer instances, so dimming these does not change
			// other cars that share the same material asset.
			InLightMat.AddRange( InLightObject[ i ].materials );
		}
		InLightEmission = new Color[ InLightMat.Count ];
		for ( int i = 0; i < InLightMat.Count; i++ ) {
			InLightEmission[ i ] = InLightMat[ i ].GetColor( Define.Shader_EmissionColor );
		}

		VolumeLightMat = new Material[ VolumeLight.Length ];
		VolLightColor = new Color[ VolumeLight.Length ];
		for ( int i = 0; i < VolumeLight.Length; i++ ) {
			VolumeLightMat[ i ] = VolumeLight[ i ].material;
			VolLightColor[ i ] = VolumeLightMat[ i ].GetColor( Define.Shader_Color );
		}
		for ( int i = 0; i < mFlashObject.Length; i++ ) {
			for ( int j = 0; j < mFlashObject[ i ].FlashList.Length; j++ ) {
				FlashSprite.Add( mFlashObject[ i ].FlashList[ j ].Image );
			}
		}
		if ( OutLightMesh != null && MatIndex != null ) {
			if ( MatIndex.Length != OutLightMesh.Length ) {
				Debug.LogError( "Length Err!!" );
			}
			OutLightMat = new Material[ OutLightMesh.Length ];
			for ( int i = 0; i < OutLightMesh.Length; i++ ) {
				OutLightMat[ i ] = OutLightMesh[ i ].materials[ MatIndex[ i ] ];
			}
			LightEmission = new Color[ OutLightMat.Length ];
			for ( int i = 0; i < OutLightMat.Length; i++ ) {
				LightEmission[ i ] = OutLightMat[ i ].GetColor( Define.Shader_EmissionColor );
			}
		}
		LightListPow = new float[ LightList.Length ];
		for ( int i = 0; i < LightList.Length; i++ ) {
			LightListPow[ i ] = LightList[ i ].intensity;
		}
		for ( int i = 0; i < TrainWindowList.Length; i++ ) {
			TrainWindowList[ i ].Init( mMgr );
		}
		//TailLightは必ず最後に
		for ( int i = 0; i < TailLightLocal.Length; i++ ) {
			TailLightLocal[ i ].Create( 120 );
			TailLightLocal[ i ].IsAddMesh = true;
		}
		if ( TailLight.Length > 0 ) {
			TailLightMat = new Material[ TailLight.Length ];
			for ( int i = 0; i < TailLight.Length; i++ ) {
				TailLightMat[ i ] = TailLight[ i ].material;
			}
		}
		is_init = true;
	}

	Color col;

	public virtual void UpdateProc( float t )
	{
		// Nothing runs until InitMat has filled the cached arrays.
		if ( is_init == false ) {
			return ;
		}
		// The color refresh runs only while an interpolator is moving, so a settled light does no
		// per-frame material work.
		if ( LightPow.IsStop() == false ) {
			LightPow.UpDate( t );
			UpdateVolLightColor();
		}

		if ( InLightPow.IsStop() == false ) {
			InLightPow.UpDate( t );
			UpdateInLightColor();
		}

		if ( DriverCamPer.IsStop() == false ) {
			DriverCamPer.UpDate( t );
			UpdateDriverPos();
		}

		//ビリ編のバグ回避用 mRainBoundにitemが入ってる時のみ処理してテーブルから消す
		if ( mRainBound.Count > 0 ){
			// The head area acts once ColList[0] is inside its box. It is then removed whatever
			// its event_type, and the next area is checked on a later frame.
			if( mRainBound[ 0 ].mBox.bounds.Contains( ColList[ 0 ].transform.position ) ){
				//該当範囲外
				if( mRainBound[ 0 ].EventData.event_type == 0 || mRainBound[ 0 ].EventData.event_type == 3 ){
					SetRainRate( 0.0f );
					RateRainParticle( 0.0f );
					EndRainSplush();
				//晴れ以外
				}else if( mRainBound[ 0 ].EventData.event_type == 1 || mRainBound[ 0 ].EventData.event_type == 2 ){
					SetRainRate( 1.0f );
					RateRainParticle( 1.0f );
					StartRainSplush();
				}
				mRainBound.RemoveAt( 0 );
			}
		}
		if ( RainSplush != null ) {
			// Chk advances the splash every frame, even after EndRainSplush has set IsAdd to
			// false.
			RainSplush.Chk( t );
		}
	}

	public virtual void LateUpdateProc(float t)
	{
		for ( int i = 0; i < WiperList.Length; i++ ) {
			WiperList[ i ].UpdateProc( t );
		}
		for ( int i = 0; i < TrainWindowList.Length; i++ ) {
			TrainWindowList[ i ].UpdateProc( t );
		}
		for ( int i = 0; i < TailLightLocal.Length; i++ ) {
			TailLightLocal[ i ].TrailUpdate( t );
		}
		if ( FrontHolo != null ) {
			FrontHolo.UpdatePos( t );
		}
		if ( BackHolo != null ) {
			BackHolo.UpdatePos( t );
		}
		if ( FrontRen != null ) {
			FrontRen.UpdatePos( t );
		}
		if ( BackRen != null ) {
			BackRen.UpdatePos( t );
		}
		if ( FrontL_Hose != null ) {
			FrontL_Hose.UpdatePos( t );
		}
		if ( FrontR_Hose != null ) {
			FrontR_Hose.UpdatePos( t );
		}
		if ( BackL_Hose != null ) {
			BackL_Hose.UpdatePos( t );
		}
		if ( BackR_Hose != null ) {
			BackR_Hose.UpdatePos( t );
		}
		if ( IsD39Fire == true ) {
			UpdateFireLight();
		}
	}

	void UpdateFireLight()
	{
		if ( FireLight != null ) {
			// Each call moves the light to a random offset within ±0.5 on each axis and gives it a
			// random intensity from 1 to 20, which makes it flicker; v is a shared scratch vector.
			v.x = UnityEngine.Random.Range( -0.5f, 0.5f );
			v.y = UnityEngine.Random.Range( -0.5f, 0.5f );
			v.z = UnityEngine.Random.Range( -0.5f, 0.5f );
			FireLight.transform.localPosition = v;
			FireLight.intensity = UnityEngine.Random.Range( 1.0f, 20.0f );
		}
	}

	void UpdateInLightColor()
	{
		for ( int i = 0; i < InLightMat.Count; i++ ) {
			// Scales rgb from the cached base and keeps the base alpha. Example: base (0.8, 0.6,
			// 0.4) at InLightPow 0.5 becomes (0.4, 0.3, 0.2).
			col = InLightEmission[ i ];
			col.r *= InLightPow.Get();
			col.g *= InLightPow.Get();
			col.b *= InLightPow.Get();
			InLightMat[ i ].SetColor( Define.Shader_EmissionColor, col );
		}
	}

	void UpdateVolLightColor()
	{
		for ( int i = 0; i < VolumeLightMat.Length; i++)
		{
			col = VolLightColor[ i ];
			// Volume lights fade through alpha only.
			col.a *= LightPow.Get();
			VolumeLightMat[ i ].SetColor( Define.Shader_Color, col );
		}
		for ( int i = 0; i < FlashSprite.Count; i++ ) {
			col = FlashSprite[ i ].color;
			// Flash sprites take LightPow as their alpha directly rather than scaling their own
			// alpha.
			col.a = LightPow.Get();
			FlashSprite[ i ].color = col;
		}
		if ( OutLightMat != null ) {
			for ( int i = 0; i < OutLightMat.Length; i++ ) {
				col = LightEmission[ i ];
				col.r *= LightPow.Get();
				col.g *= LightPow.Get();
				col.b *= LightPow.Get();
				// Channels that are bright in the base color keep a floor of 0.2. Example: a base
				// r of 1.0 at LightPow 0.1 gives 0.1, which is raised to 0.2; a base r of 0.15
				// gives 0.015 and stays there, so dark channels can still go out.
				if ( LightEmission[ i ].r > 0.2f && col.r < 0.2f ) {
					col.r = 0.2f;
				}
				if ( LightEmission[ i ].g > 0.2f && col.g < 0.2f ) {
					col.g = 0.2f;
				}
				if ( LightEmission[ i ].b > 0.2f && col.b < 0.2f ) {
					col.b = 0.2f;
				}
				OutLightMat[ i ].SetColor( Define.Shader_EmissionColor, col );
			}
		}

		for ( int i = 0; i < LightList.Length; i++ ) {
			LightList[ i ].intensity = LightListPow[ i ] * LightPow.Get();
		}
		if ( TailLightMat != null ) {
			// Tail color with alpha set to LightPow, the same for every trail.
			col = TailLightColor;
			col.a = LightPow.Get();
			for ( int i = 0; i < TailLightMat.Length; i++ ) {
				TailLight[ i ].material.SetColor( Define.Shader_Color, col );
			}
		}
		for( int i=0;i<TailLightLocal.Length;i++ ){
			// Local trails keep their own alpha ratio, scaled by LightPow.
			TailLightLocal[i].BaseColor.a = LightPow.Get() * TailLightLocal[ i ].BaseColor_Alpha;
		}
	}

	/// <summary>
	/// Hides or shows the tail light objects, and stops or resumes the local trails adding mesh.
	/// </summary>
	public void SetShowTailLight( bool flg )
	{
		for ( int i = 0; i < TailLightTree.Length; i++ ) {
			TailLightTree[ i ].gameObject.SetActive( flg );
		}
		for ( int i = 0; i < TailLightLocal.Length; i++ ) {
			TailLightLocal[ i ].IsAddMesh = flg;
		}
	}

	public void SetActiveLight( bool flg )
	{
		for ( int i = 0; i < LightList.Length; i++ ) {
			LightList[ i ].gameObject.SetActive( flg );
		}
		for ( int i = 0; i < VolumeLight.Length; i++ ) {
			VolumeLight[ i ].gameObject.SetActive( flg );
		}
	}

	/// <summary>
	/// Sets up a display-only body as usual, then turns its lights and colliders off.
	/// </summary>
	public void SetMenuMode( TrainOrg t )
	{
		SetOrg( t );
		InitMat();
		SetActiveLight( false );
		for ( int i = 0; i < ColList.Length; i++ ) {
			ColList[ i ].gameObject.SetActive( false );
		}
	}

	public void SetWiper( bool flg )
	{
		for ( int i = 0; i < WiperList.Length; i++ ) {
			if ( flg == true ) {
				WiperList[ i ].SetWiperTailTime( 2.0f );
				WiperList[ i ].StartWiper();
			} else {
				WiperList[ i ].StopWiper();
			}
		}
	}

	public void SetWindowRain( int rain_pow )
	{
		for ( int i = 0; i < TrainWindowList.Length; i++ ) {
			TrainWindowList[ i ].SetWindowRain( rain_pow );
		}
		// Wiper tail time per rain strength: 0, 1 and 2 give 2.0, 3 gives 0.25, and any other
		// value gives 0.2.
		float t = 0.2f;
		if ( rain_pow == 0 ) {
			t = 2.0f;
		}else if ( rain_pow == 1 ) {
			t = 2.0f;
		} else if ( rain_pow == 2 ) {
			t = 2.0f;
		}else if ( rain_pow == 3 ) {
			t = 0.25f;
		}
		for ( int i = 0; i < WiperList.Length; i++ ) {
			WiperList[ i ].SetWiperTailTime( t );
		}
	}

	/// <summary>
	/// Only the first car (m_OrgNo 0) moves the driver camera. Track 0 leans toward dir and track 1
	/// toward -dir; with the eTBF_DRIFT flag set, both go back to 0. from_drift keeps the starting
	/// value for DriftFaild.
	/// </summary>
	public virtual void StartDrift( int track,int dir,float frame )
	{
		from_drift = DriverCamPer.Get();
		//D37
		if ( track == 0 && mBody.m_OrgNo == 0 ) {
			if ( mBody.ChkBtlFlg( TrainBody.eTrailBtlFlg.eTBF_DRIFT ) == true ) {
				DriverCamPer.Set( cInter.eInter.eFlat , 0, frame );
			} else {
				DriverCamPer.Set( cInter.eInter.eFlat, dir, frame );
			}
		//D39
		} else if ( track == 1 && mBody.m_OrgNo == 0 ) {
			if ( mBody.ChkBtlFlg( TrainBody.eTrailBtlFlg.eTBF_DRIFT ) == true ) {
				DriverCamPer.Set( cInter.eInter.eFlat, 0, frame );
			} else {
				DriverCamPer.Set( cInter.eInter.eFlat, -dir, frame );
			}
		}
	}

	float from_drift;
	public virtual void DriftFaild( float t )
	{
		// Returns the driver camera to where it was when the last StartDrift began.
		DriverCamPer.Set( cInter.eInter.eFlat, from_drift, t );
	}

	public virtual void EndDrift()
	{
	}

	public virtual void HurikoAnime()
	{

	}

	public virtual void BlindAtk( bool flg )
	{
		
	}

	public void SetRainRate( float rate )
	{
		RainRate = rate;
	}

	/// <summary>
	/// Last unscaled rate applied; it starts at -1, so the first call always runs. The cache holds
	/// the rate before RainRate scales it, so a RainRate change alone takes effect at the next call
	/// with a different rate.
	/// </summary>
	float particle_rate = -1;
	ParticleSystem.EmissionModule em;
	ParticleSystem.MinMaxCurve em_c;
	public virtual void RateRainParticle( float rate )
	{
		if ( particle_rate == rate ) {
			return;
		}
		particle_rate = rate;
		rate *= RainRate;
		em_c.mode = ParticleSystemCurveMode.Constant;
		for ( int i = 0; i < BodyTopRain.Length; i++ ) {
			em = BodyTopRain[ i ].emission;
			// When the org is blind, every rain emitter is turned off regardless of rate.
			if ( mTrainOrg.IsBlind == true ) {
				em.enabled = false;
			} else {
				if ( rate > 0 ) {
					em.enabled = true;
					BodyTopRain[ i ].Play();
				} else {
					em.enabled = false;
					continue;
				}
				em_c = BodyTopRain[ i ].emission.rateOverTime;
				// Constant rate = base rate × scaled rate. Example: a BodyTopRainRate of 40 with
				// rate 1 and RainRate 0.5 gives 20 per second.
				em_c.constantMin = BodyTopRainRate[ i ] * rate;
				em_c.constantMax = em_c.constantMin;
				em.rateOverTime = em_c;
			}
		}
		for ( int i = 0; i < YaneRain.Length; i++ ) {
			em = YaneRain[ i ].emission;
			if ( mTrainOrg.IsBlind == true ) {
				em.enabled = false;
			} else {
				if ( rate > 0 ) {
					em.enabled = true;
					YaneRain[ i ].Play();
				} else {
					em.enabled = false;
					continue;
				}
				em_c = YaneRain[ i ].emission.rateOverTime;
				em_c.constantMin = YaneRainRate[ i ] * rate;
				em_c.constantMax = em_c.constantMin;
				em.rateOverTime = em_c;
			}
		}
		for ( int i = 0; i < mBody.m_Track.Length; i++ ) {
			if ( mTrainOrg.IsBlind == true ) {
				for ( int j = 0; j < mBody.m_Track[ i ].mTrackMdlData.RainParticle.Length; j++ ) {
					em = mBody.m_Track[ i ].mTrackMdlData.RainParticle[ j ].emission;
					em.enabled = false;
				}
			} else {
				if ( rate > 0 ) {
					for ( int j = 0; j < mBody.m_Track[ i ].mTrackMdlData.RainParticle.Length; j++ ) {
						mBody.m_Track[ i ].mTrackMdlData.RainParticle[ j ].Play();
						em = mBody.m_Track[ i ].mTrackMdlData.RainParticle[ j ].emission;
						em.enabled = true;
					}
				} else {
					for ( int j = 0; j < mBody.m_Track[ i ].mTrackMdlData.RainParticle.Length; j++ ) {
						em = mBody.m_Track[ i ].mTrackMdlData.RainParticle[ j ].emission;
						em.enabled = false;
					}
				}
			}
		}
		// The pantograph receives the rate already scaled by RainRate.
		mBody.m_Panta.SetRainRate( rate );
	}

	Vector3 v = Vector3.zero;

	Vector3 driver_pos;

	void UpdateDriverPos()
	{
		driver_pos = DriverCamPos;
		// Example with the default factors and a rest x of 0: a DriverCamPer of 0.5 gives 0.5 ×
		// 1.0 = 0.5, and -0.5 gives -0.5 × 0.3 = -0.15.
		if ( DriverCamPer.Get() > 0 ) {
			driver_pos.x += DriverCamPer.Get() * DriverCamAddX_R;
		} else if ( DriverCamPer.Get() < 0 ) {
			driver_pos.x += DriverCamPer.Get() * DriverCamAddX_L;
		}
		mBody.DriverCamPos.localPosition = driver_pos;
	}
}
