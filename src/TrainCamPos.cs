/*
 * Positions the camera for each Define.eCamPos mode. eTop and eDriver sit on fixed CamPos mount
 * points, aim at the target and roll with the leading body's wheel bank. eUp, eFront and eFree use
 * an orbit rig of three objects for pitch, yaw and distance. Each orbit value eases through a
 * cInter toward a target held in toCamX, toCamY or toCamZ. CamModeChange sets new targets, and
 * UpdateTrainCam applies mouse input and the rig transforms on every call.
 */
using UnityEngine;

public class TrainCamPos : MonoBehaviour {
	public Transform[] CamPos;
	public int CamPosIndex;

	[Range(0, 360)]
	public GameObject CamRotX;
	[Range(0, 360)]
	public GameObject CamRotY;
	public GameObject CamPosZ;
	public Transform FreeCamPos;

	/// <summary>
	/// Orbit distance, clamped to 3–100 when the mouse wheel scrolls.
	/// </summary>
	cInter FreeCamLength = new cInter();
	float toCamZ = 20;
	cInter FreeCamX = new cInter();
	cInter FreeCamY = new cInter();
	float toCamX;
	float toCamY;

	float change_time;

	void Init()
	{
		FreeCamLength.Set( toCamZ );
		FreeCamX.Set( toCamX );
		FreeCamY.Set( toCamY );
		SetCamParam();
	}

	void FreeCamUpdate()
	{
		if ( Input.GetMouseButton( 1 ) == true ) {
			// Dragging with the right mouse button adds 0.3 degrees per unit of mouse axis:
			// vertical movement pitches and horizontal movement yaws.
			toCamX += Input.GetAxis( "MouseY" ) * 0.3f;
			toCamY += Input.GetAxis( "MouseX" ) * 0.3f;
			FreeCamX.Set( cInter.eInter.eSub, toCamX, 0.3f );
			FreeCamY.Set( cInter.eInter.eSub, toCamY, 0.3f );
		}
		if( Input.mouseScrollDelta.y != 0 ){
			// Example: a toCamZ of 20 with one scroll notch forward (delta 1) becomes 18.
			toCamZ -= Input.mouseScrollDelta.y * 2;
			if( toCamZ < 3 ){
				toCamZ = 3;
			}
			if( toCamZ >= 100 ){
				toCamZ = 100;
			}
			FreeCamLength.Set( cInter.eInter.eSub, toCamZ, 0.3f );
		}
		FreeCamX.UpDate(cGameMgr.Instance.MgrUpdate);
		FreeCamY.UpDate(cGameMgr.Instance.MgrUpdate);
		FreeCamLength.UpDate(cGameMgr.Instance.MgrUpdate);
		SetCamParam();
	}

	void SetCamParam()
	{
		CamRotX.transform.localRotation = Quaternion.Euler( FreeCamX.Get(), 0, 0 );
		CamRotY.transform.localRotation = Quaternion.Euler( 0, FreeCamY.Get(), 0 );
		CamPosZ.transform.localPosition = new Vector3( 0, 0, FreeCamLength.Get() );
	}

	public void CamModeChange( int cam_index )
	{
		// Entering eFree from another mode snaps both angles to 0 first, so the blend starts from
		// straight on.
		if ( CamPosIndex != cam_index && cam_index == (int)Define.eCamPos.eFree ) {
			toCamX = 0;
			toCamY = 0;
			FreeCamX.Set( toCamX );
			FreeCamY.Set( toCamY );
		}
		CamPosIndex = cam_index;
		switch ((Define.eCamPos)CamPosIndex ) {
		case Define.eCamPos.eUp:
			FreeCamX.Set(cInter.eInter.eSub, -11, change_time );
			// Yaw goes to +180 or -180 according to the current sign, so the turn stays on the
			// side already faced.
			if ( FreeCamY.Get() > 0 ) {
				FreeCamY.Set(cInter.eInter.eSub, 180, change_time );
			} else {
				FreeCamY.Set(cInter.eInter.eSub, -180, change_time );
			}
			FreeCamLength.Set(cInter.eInter.eSub, 50, change_time );
			// The targets mirror the new endpoints, so later mouse input continues from there.
			toCamX = FreeCamX.GetLast();
			toCamY = FreeCamY.GetLast();
			toCamZ = FreeCamLength.GetLast();
			break;
		case Define.eCamPos.eFront:
			FreeCamX.Set(cInter.eInter.eSub, 0, change_time );
			FreeCamY.Set(cInter.eInter.eSub, 0, change_time );
			FreeCamLength.Set(cInter.eInter.eSub, 25, change_time );
			toCamX = FreeCamX.GetLast();
			toCamY = FreeCamY.GetLast();
			toCamZ = FreeCamLength.GetLast();
			break;
		case Define.eCamPos.eFree:
			FreeCamX.Set(cInter.eInter.eSub, 0, change_time );
			FreeCamY.Set(cInter.eInter.eSub, 0, change_time );
			FreeCamLength.Set(cInter.eInter.eSub, 25, change_time );
			toCamX = FreeCamX.GetLast();
			toCamY = FreeCamY.GetLast();
			toCamZ = FreeCamLength.GetLast();
			break;
		}
	}

	//1249で使うので、とりあえず
	public void UpdateTrainCam( Camera cam, Vector3 camTarget, TrainBody train_top )
	{
		// CamPosIndex must be below CamPos.Length in the orbit modes too, or the camera is not
		// updated at all.
		if ( cam != null && 
			CamPosIndex >= 0 && 
			CamPosIndex < CamPos.Length ) {
			switch ( (Define.eCamPos)CamPosIndex ) {
			case Define.eCamPos.eTop:
			case Define.eCamPos.eDriver:
				cam.transform.position = CamPos[ CamPosIndex ].position;
				cam.transform.LookAt( camTarget );
				// Rolls the view against the body's wheel bank.
				cam.transform.localRotation *= Quaternion.Euler( 0, 0, -train_top.m_WheelBank.Get() );
				break;
			case Define.eCamPos.eUp:
				FreeCamUpdate();
				cam.transform.position = FreeCamPos.position;
				cam.transform.LookAt( camTarget );
				break;
			case Define.eCamPos.eFront:
				FreeCamUpdate();
				cam.transform.position = FreeCamPos.position;
				cam.transform.LookAt( train_top.NormCamPos.position );
				break;
			case Define.eCamPos.eFree:
				FreeCamUpdate();
				cam.transform.position = FreeCamPos.position;
				cam.transform.LookAt( train_top.NormCamPos.position );
				break;
			}
		}
	}
}
