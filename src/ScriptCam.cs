/*
 * Works out each frame where a scripted camera sits and what it looks at. SetCam or SetKoteiCam
 * picks one of three modes and resets the shared blend values through InitCam; the other Set
 * methods start timed changes, CamUpdate steps them and writes the CamPos and TargetPos
 * transforms, and UpdateCam finally copies those onto a real Camera. In eCam_2Train the position
 * comes from rail points following up to two trains, blended by CamPer and TargetCamPer;
 * eCam_Kotei uses KoteiCamTrans and KoteiCamTargetTrans; eCam_Point_2Train keeps the camera on
 * KoteiCamTrans while blending the target between the trains.
 */
using UnityEngine;

public class ScriptCam : ClassBase
{
    public enum _eCamType
    {
        eCam_None,
        eCam_2Train,
        eCam_Kotei,
        eCam_TrainDir,
        eCam_Point_2Train,
    }

    public Transform CamPos;
    public Transform TargetPos;
    public Transform[] CamTargetOffset;
    public Transform KoteiCamTrans;
    public Transform KoteiCamTargetTrans;
    public bool IsKotei2Cam;

    /// <summary>
    /// Blend between the two slots for position and target: 0 uses slot 0 only, 1 uses slot 1 only,
    /// and values in between lerp the two.
    /// </summary>
    private cInter CamPer = new cInter();
    private cInter TargetCamPer = new cInter();
    public ScriptCamPos[] ScriptCamList = new ScriptCamPos[2];
    public TrainWheel[] RailPointList = new TrainWheel[2];

    /// <summary>
    /// While IsKotei2Cam is set, blends from the fixed transforms at 0 to the train-derived result
    /// at 1 in eCam_2Train.
    /// </summary>
    private cInter Kotei2CamPer = new cInter();
    public cInter3D KPos = new cInter3D();
    public cInter3D KTargetPos = new cInter3D();
    public Vector3 sub;
    /// <summary>
    /// Scratch value that UpdateSCCam overwrites before every use.
    /// </summary>
    public Vector3 math_pos = Vector3.zero;

    public _eCamType CamType;

    Vector3 v = Vector3.zero;
    /// <summary>
    /// Fills both slots and creates one CamTarget prefab per slot, whose TrainWheel becomes that
    /// slot's rail point; MathPoint itself is only linked in InitCam.
    /// </summary>
    void Awake()
    {
        CamType = _eCamType.eCam_None;
        for (int i = 0; i < ScriptCamList.Length; i++)
        {
            ScriptCamList[i] = new ScriptCamPos();
        }
        for (int i = 0; i < RailPointList.Length; i++)
        {
            RailPointList[i] = Mgr.CreateObject("Prefab/CamTarget").GetComponent<TrainWheel>();
        }
    }

    /// <summary>
    /// Sets up eCam_2Train: each slot follows train org1 or org2 with a start length and offset,
    /// and its rail point is placed at that length along the lead track's front wheel. InitCam has
    /// to run first because it links the MathPoint that InitRailPos is called on.
    /// </summary>
    public void SetCam(int org1,int org2,float len1, float len2, Vector3 offset1, Vector3 offset2, float per,float sec = 0f)
    {
        CamType = _eCamType.eCam_2Train;
        InitCam();
        ScriptCamList[0].org = Mgr.GetTrainOrg(org1);
        ScriptCamList[0].length.Set(len1);
        ScriptCamList[0].offset.Set(offset1);
        ScriptCamList[0].target_offset.Set();
        // A missing train leaves that slot without a rail position, and Update2Train then skips
        // the slot.
        if (ScriptCamList[0].org != null)
        {
            ScriptCamList[0].MathPoint.InitRailPos(ScriptCamList[0].org.GetTopTrainBody().TopTrack().FrontWheel.GetRailPos(ScriptCamList[0].length.Get()));
        }

        ScriptCamList[1].org = Mgr.GetTrainOrg(org2);
        ScriptCamList[1].length.Set(len2);
        ScriptCamList[1].offset.Set(offset2);
        ScriptCamList[1].target_offset.Set();
        if (ScriptCamList[1].org != null)
        {
            ScriptCamList[1].MathPoint.InitRailPos(ScriptCamList[1].org.GetTopTrainBody().TopTrack().FrontWheel.GetRailPos(ScriptCamList[1].length.Get()));
        }
        SetTrainCamOffset();
    }

    public void SetKoteiCam()
    {
        CamType = _eCamType.eCam_Kotei;
        InitCam();
    }

    /// <summary>
    /// Sets up eCam_Point_2Train: lengths and offsets are reset and no rail point is placed, since
    /// that mode only reads the target offsets.
    /// </summary>
    public void SetCam(int org1, int org2)
    {
        CamType = _eCamType.eCam_Point_2Train;
        InitCam();
        ScriptCamList[0].org = Mgr.GetTrainOrg(org1);
        ScriptCamList[0].length.Set();
        ScriptCamList[0].offset.Set();
        ScriptCamList[0].target_offset.Set();

        ScriptCamList[1].org = Mgr.GetTrainOrg(org2);
        ScriptCamList[1].length.Set();
        ScriptCamList[1].offset.Set();
        ScriptCamList[1].target_offset.Set();
        
        SetTrainCamOffset();

    }

    /// <summary>
    /// Passes each existing slot's CamTargetOffset to Mgr.InitTransform with the lead body's
    /// BodyTopPos; slots without a train are left untouched.
    /// </summary>
    void SetTrainCamOffset()
    {
        if (ScriptCamList[0].org != null)
        {
            Mgr.InitTransform(ScriptCamList[0].org.GetTopTrainBody().BodyTopPos, CamTargetOffset[0]);
        }
        if (ScriptCamList[1].org != null)
        {
            Mgr.InitTransform(ScriptCamList[1].org.GetTopTrainBody().BodyTopPos, CamTargetOffset[1]);
        }
    }

    /// <summary>
    /// cam_no must be valid for both ScriptCamList and CamTargetOffset, and the train must have the
    /// given body and track.
    /// </summary>
    public void     SetTargetTrack( int cam_no , int body_index , int track_index )
    {
        if (ScriptCamList[cam_no].org != null)
        {
            Mgr.InitTransform(ScriptCamList[cam_no].org.BodyList[body_index].pTrack(track_index).CenterPos.transform, CamTargetOffset[cam_no]);
        }

    }

	/// <summary>
	/// Calls Set with no arguments on all three blends, turns the fixed-camera blend off, then
	/// links each slot to its rail point.
	/// </summary>
	void InitCam()
    {
        Mgr.LightCam.InitFlashObjectWaitTime();
        CamPer.Set();
        TargetCamPer.Set();
        IsKotei2Cam = false;
        Kotei2CamPer.Set();
        for (int i = 0; i < ScriptCamList.Length; i++)
        {
            ScriptCamList[i].MathPoint = RailPointList[i];
        }
    }
    #region SetValue
    public void ChangeLength(int cam_no ,cInter.eInter inter,float len, float t)
    {
        ScriptCamList[cam_no].length.Set(inter, len, t);
        // Precondition: the slot has a train; the rail point is re-placed at once at the new
        // length.Get().
        ScriptCamList[cam_no].MathPoint.InitRailPos(ScriptCamList[cam_no].org.GetTopTrainBody().TopTrack().FrontWheel.GetRailPos(ScriptCamList[cam_no].length.Get()));
    }

    public void SetOffset(int cam_no, cInter.eInter inter, Vector3 pos, float t)
    {
        ScriptCamList[cam_no].offset.Set(inter,pos, t);
        // For an instant change, the front and right axes are also reset with time 0 to the rail
        // point's current forward and right.
        if (t <= 0.0f)
        {
            ScriptCamList[cam_no].front.MathChangeEnd(cInter.eInter.eAddSub, ScriptCamList[cam_no].MathPoint.WheelPos.forward, 0.0f, false);
            ScriptCamList[cam_no].right.MathChangeEnd(cInter.eInter.eAddSub, ScriptCamList[cam_no].MathPoint.WheelPos.right, 0.0f, false);

        }
    }

    public void SetTargetOffset(int cam_no, cInter.eInter inter, Vector3 pos, float t)
    {
        ScriptCamList[cam_no].target_offset.Set(inter, pos, t);
        // Writes the current value straight away, so a change with no duration shows before the
        // next update.
        CamTargetOffset[cam_no].localPosition = ScriptCamList[cam_no].target_offset.Get();
    }

    /// <summary>
    /// rail_t becomes the fixed camera transform; KPos drives its localPosition and keeps being
    /// stepped by UpdateKoteiPer.
    /// </summary>
    public void SetKoteiCamPos(cInter.eInter inter, Vector3 pos, float t, Transform rail_t)
    {
        KoteiCamTrans = rail_t;
        KPos.Set(inter, pos, t);
        KoteiCamTrans.localPosition = KPos.Get();
    }

    public void SetKoteiCamTargetPos(cInter.eInter inter, Vector3 pos, float t, Transform rail_t)
    {
        KoteiCamTargetTrans = rail_t;
        KTargetPos.Set(inter, pos, t);
        KoteiCamTargetTrans.localPosition = KTargetPos.Get();
    }

    /// <summary>
    /// Enables the fixed-camera blend until the next InitCam clears it.
    /// </summary>
    public void SetKoteiBlend(float to,float t,cInter.eInter inter)
    {
        IsKotei2Cam = true;
        Kotei2CamPer.Set(inter, to, t);
    }

    public void SetCamPer(cInter.eInter inter, float to, float t)
    {
        CamPer.Set(inter, to, t);
    }

    public void SetCamTargetPer(cInter.eInter inter, float to, float t)
    {
        TargetCamPer.Set(inter, to, t);
    }
    #endregion
    #region Update
    /// <summary>
    /// eCam_None and eCam_TrainDir have no case, so CamPos and TargetPos keep their last values.
    /// </summary>
    public void CamUpdate(float t)
    {
        switch (CamType)
        {
            case _eCamType.eCam_2Train:
                Update2Train(t);
                break;
            case _eCamType.eCam_Kotei:
                UpdateKotei(t);
                break;
            case _eCamType.eCam_Point_2Train:
                UpdateKotei_2Train(t);
                break;

        }

    }

    void Update2Train(float t)
    {
        CamPer.UpDate(t);
        TargetCamPer.UpDate(t);

        if (ScriptCamList[0].org != null)
        {
            // A slot is only stepped while it still has weight in either blend: slot 0 while a
            // value is below 1, slot 1 while one is above 0.
            if (CamPer.Get() < 1.0f || TargetCamPer.Get() < 1.0f)
            {
                UpdateSCCam(t, 0);
            }
        }
        if (ScriptCamList[1].org != null)
        {
            if (CamPer.Get() > 0.0f || TargetCamPer.Get() > 0.0f)
            {
                UpdateSCCam(t, 1);
            }
        }


        // The fixed-camera transforms are stepped before they are read below.
        if (IsKotei2Cam)
        {
            Kotei2CamPer.UpDate(t);
            UpdateKoteiPer(t);
        }

        // The exact 0 and 1 checks pick a single slot; both depend on the blend landing exactly on
        // its end value.
        if (ScriptCamList[0].org != null && CamPer.Get() == 0.0f)
        {
            v = ScriptCamList[0].Pos;
            // Example: Kotei2CamPer 0.25 puts the camera a quarter of the way from KoteiCamTrans
            // to the train position.
            if (IsKotei2Cam && Kotei2CamPer.Get() != 1.0f)
            {
                v = Vector3.Lerp(KoteiCamTrans.position, v, Kotei2CamPer.Get());
            }
            CamPos.position = v;
        }
        else if (ScriptCamList[1].org != null && CamPer.Get() == 1.0f)
        {
            v = ScriptCamList[1].Pos;
            if (IsKotei2Cam && Kotei2CamPer.Get() != 1.0f)
            {
                v = Vector3.Lerp(KoteiCamTrans.position, v, Kotei2CamPer.Get());
            }
            CamPos.position = v;
        }
        else if (ScriptCamList[0].org != null && ScriptCamList[1].org != null)
        {
            // Example: CamPer 0.25 gives 75 percent of slot 0's position plus 25 percent of slot
            // 1's.
            v = Vector3.Lerp(ScriptCamList[0].Pos, ScriptCamList[1].Pos, CamPer.Get());
            if (IsKotei2Cam && Kotei2CamPer.Get() != 1.0f)
            {
                v = Vector3.Lerp(KoteiCamTrans.position, v, Kotei2CamPer.Get());
            }
            CamPos.position = v;
        }
        else
        {
            // Reached when the blend is between 0 and 1 but one slot has no train; CamPos then
            // keeps its previous position.
            Debug.LogError("CamPos Err!!");
        }


        // The target is chosen the same way, from the CamTargetOffset world positions weighted by
        // TargetCamPer.
        if (ScriptCamList[0].org != null && TargetCamPer.Get() == 0.0f)
        {
            v = CamTargetOffset[0].position;
            if (IsKotei2Cam && Kotei2CamPer.Get() != 1.0f)
            {
                v = Vector3.Lerp(KoteiCamTargetTrans.position, v, Kotei2CamPer.Get());
            }
            TargetPos.position = v;
        }
        else if (ScriptCamList[1].org != null && TargetCamPer.Get() == 1.0f)
        {
            v = CamTargetOffset[1].position;
            if (IsKotei2Cam && Kotei2CamPer.Get() != 1.0f)
            {
                v = Vector3.Lerp(KoteiCamTargetTrans.position, v, Kotei2CamPer.Get());
            }
            TargetPos.position = v;
        }
        else if (ScriptCamList[0].org != null && ScriptCamList[1].org != null)
        {
            v = Vector3.Lerp(CamTargetOffset[0].position, CamTargetOffset[1].position, TargetCamPer.Get());
            if (IsKotei2Cam && Kotei2CamPer.Get() != 1.0f)
            {
                v = Vector3.Lerp(KoteiCamTargetTrans.position, v, Kotei2CamPer.Get());
            }
            TargetPos.position = v;
        }
        else
        {
            Debug.LogError("TargetPos Err!!");
        }

    }

    /// <summary>
    /// Computes one slot's camera position: it advances the rail point, steps the offsets, then
    /// places Pos from the rail point, its front and right axes and the offset, with an extra
    /// correction while the lead body changes track.
    /// </summary>
    private void UpdateSCCam(float t, int index)
    {
        // While length is changing, the rail point is re-placed from the front wheel each frame;
        // once it stops, the point is moved on by the track's TrackAddSpeed.
        if (!ScriptCamList[index].length.IsStop())
        {
            ScriptCamList[index].length.UpDate(t);
            ScriptCamList[index].MathPoint.InitRailPos(ScriptCamList[index].org.GetTopTrainBody().TopTrack().FrontWheel.GetRailPos(ScriptCamList[index].length.Get()));
        }
        else
        {
            ScriptCamList[index].MathPoint.AddSpeed(ScriptCamList[index].org.GetTopTrainBody().TopTrack().TrackAddSpeed);
        }

        if (!ScriptCamList[index].offset.IsStop())
        {
            ScriptCamList[index].offset.UpDate(t);
        }

        if (!ScriptCamList[index].target_offset.IsStop())
        {
            ScriptCamList[index].target_offset.UpDate(t);
            // CamTargetOffset follows the target offset as its local position, so the look-at
            // point moves with it.
            CamTargetOffset[index].localPosition = ScriptCamList[index].target_offset.Get();
        }
        // キヤメラ用に補正(実際のドリフトではない)
        if (ScriptCamList[index].org.GetTopTrainBody().TopTrack().FrontWheel.IsDosan())
        {
            if (!ScriptCamList[index].MathPoint.IsDosan())
            {
            }
            // The rail point gets the mDosanLine MoveLength plus the current length as extra speed
            // only when it is itself marked IsDosan.
            if (ScriptCamList[index].MathPoint.IsDosan())
            {
                ScriptCamList[index].MathPoint.AddSpeed(ScriptCamList[index].org.GetTopTrainBody().TopTrack().FrontWheel.mDosanLine.MoveLength+ ScriptCamList[index].length.Get());
            }
        }

        // front and right are re-aimed every frame at the rail point's forward and right with
        // duration t, 0.3 by default, and then stepped, instead of being copied directly.
        ScriptCamList[index].front.MathChangeEnd(cInter.eInter.eAddSub, ScriptCamList[index].MathPoint.WheelPos.forward, ScriptCamList[index].t, false);
        ScriptCamList[index].front.UpDate(t);
        ScriptCamList[index].right.MathChangeEnd(cInter.eInter.eAddSub, ScriptCamList[index].MathPoint.WheelPos.right, ScriptCamList[index].t, false);
        ScriptCamList[index].right.UpDate(t);

        // Example: offset (2, 3, -5) places the camera 2 along right, 5 against front and 3 up in
        // world y.
        math_pos = ScriptCamList[index].MathPoint.GetWheelPos();
        math_pos += ScriptCamList[index].right.Get() * ScriptCamList[index].offset.Get_X();
        math_pos += ScriptCamList[index].front.Get() * ScriptCamList[index].offset.Get_Z();
        math_pos.y += ScriptCamList[index].offset.Get_Y();
        ScriptCamList[index].Pos = math_pos;

        // While the lead body has eTBF_CNG_F_TRACK set, the rail point is moved to the same length
        // on DriftTrack and Pos is pulled toward the position computed there.
        if (ScriptCamList[index].org.GetTopTrainBody().ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CNG_F_TRACK))
        {
            ScriptCamList[index].MathPoint.SetRailPos(ScriptCamList[index].org.GetTopTrainBody().DriftTrack.FrontWheel.GetRailPos(ScriptCamList[index].length.Get()));
            ScriptCamList[index].MathPoint.UpdatePos(true);
            ScriptCamList[index].drift_front.MathChangeEnd(cInter.eInter.eAddSub, ScriptCamList[index].MathPoint.WheelPos.forward, ScriptCamList[index].drift_t, false);
            ScriptCamList[index].drift_front.UpDate(t);
            ScriptCamList[index].drift_right.MathChangeEnd(cInter.eInter.eAddSub, ScriptCamList[index].MathPoint.WheelPos.right, ScriptCamList[index].drift_t, false);
            ScriptCamList[index].drift_right.UpDate(t);
            math_pos = ScriptCamList[index].MathPoint.GetWheelPos() - ScriptCamList[index].Pos;
            math_pos += ScriptCamList[index].drift_right.Get() * ScriptCamList[index].offset.Get_X();
            math_pos += ScriptCamList[index].drift_front.Get() * ScriptCamList[index].offset.Get_Z();
            math_pos.y += ScriptCamList[index].offset.Get_Y();
            // Only the difference from the normal Pos is added, weighted by GetLineChangePer: 0.5
            // moves the camera halfway toward the drift-track position.
            ScriptCamList[index].Pos += math_pos * ScriptCamList[index].org.GetTopTrainBody().GetLineChangePer();
        }

    }

    /// <summary>
    /// Steps the fixed camera and target positions only while their changes are still running,
    /// writing each into its transform's localPosition.
    /// </summary>
    void UpdateKoteiPer(float t)
    {
        if (!KPos.IsStop())
        {
            KPos.UpDate(t);
            KoteiCamTrans.localPosition =KPos.Get();
        }
        if (!KTargetPos.IsStop())
        {
            KTargetPos.UpDate(t);
            KoteiCamTargetTrans.localPosition = KTargetPos.Get();
        }
    }

    /// <summary>
    /// Places the camera and target straight on the fixed transforms, with no train blending.
    /// </summary>
    void UpdateKotei(float t)
    {
        UpdateKoteiPer(t);
        CamPos.position = KoteiCamTrans.position;
        TargetPos.position = KoteiCamTargetTrans.position;
    }

    /// <summary>
    /// The camera sits on KoteiCamTrans while only its target blends between the trains; KTargetPos
    /// is not stepped here.
    /// </summary>
    void UpdateKotei_2Train(float t)
    {
        CamPer.UpDate(t);
        TargetCamPer.UpDate(t);
        if (!KPos.IsStop())
        {
            KPos.UpDate(t);
            KoteiCamTrans.localPosition = KPos.Get();
        }
        if (CamPer.Get() < 1.0f || TargetCamPer.Get() < 1.0f)
        {
            if (!ScriptCamList[0].target_offset.IsStop())
            {
                ScriptCamList[0].target_offset.UpDate(t);
                CamTargetOffset[0].localPosition = ScriptCamList[0].target_offset.Get();
            }
        }
        // Slot 1's target offset is stepped whenever either blend is not 0, matching the slot
        // weights used in Update2Train.
        if (CamPer.Get() != 0.0f || TargetCamPer.Get() != 0.0f)
        {
            if (!ScriptCamList[1].target_offset.IsStop())
            {
                ScriptCamList[1].target_offset.UpDate(t);
                CamTargetOffset[1].localPosition = ScriptCamList[1].target_offset.Get();
            }
        }
        CamPos.position = KoteiCamTrans.position ;
        if (ScriptCamList[0].org != null && TargetCamPer.Get() == 0.0f)
        {
            TargetPos.position = CamTargetOffset[0].position;
        }
        else if (ScriptCamList[1].org != null && TargetCamPer.Get() == 1.0f)
        {
            TargetPos.position = CamTargetOffset[1].position;
        }
        else if (ScriptCamList[0].org != null && ScriptCamList[1].org != null)
        {
            TargetPos.position = Vector3.Lerp(CamTargetOffset[0].position, CamTargetOffset[1].position, TargetCamPer.Get());
        }
        else
        {
            Debug.LogError("CamNone" );
        }
    }
    #endregion

    /// <summary>
    /// Call after CamUpdate so the camera uses this frame's CamPos and TargetPos; LookAt aims it at
    /// TargetPos with the world up.
    /// </summary>
    public void UpdateCam(Camera cam)
    {
        cam.transform.position = CamPos.position;
        cam.transform.LookAt(TargetPos);
    }

}

/// <summary>
/// State of one followed train: its rail point, the computed camera position, and the timed length,
/// offsets and axes that UpdateSCCam uses; t and drift_t are the durations given to the axis
/// changes.
/// </summary>
public class ScriptCamPos
{
    public TrainOrg org;
    public TrainWheel MathPoint;
    public Vector3 Pos;
    public cInter length = new cInter();
    public cInter3D offset = new cInter3D();
    public cInter3D target_offset = new cInter3D();
    public cInter3D front = new cInter3D();
    public cInter3D right = new cInter3D();
    public float t = 0.3f;
    public cInter3D drift_front = new cInter3D();
    public cInter3D drift_right = new cInter3D();
    public float drift_t = 0.3f;
}
