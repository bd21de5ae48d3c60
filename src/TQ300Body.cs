/*
 * Sets up the two cars of a TQ300 train by position number. Car 1 is turned around and its offsets
 * and Holo links are set. When the formation is complete, car 0 gets head lights and car 1 gets
 * tail lights. Car 1's first bogie is also made to copy car 0's second bogie. UpdateProc scrolls a
 * texture on the first MeshTexList entry between two offsets every five seconds.
 */
using UnityEngine;

public class TQ300Body : TrainBodyData {
    public GameObject Bridgh_Obj;

    [Button("Init", "再設定")] public int _init;

    public override void InitTrainBodyData(TrainOrg p)
    {
        base.InitTrainBodyData(p);
        Init();
    }

    //再設定
    private void Init()
    {

        //先頭車の処理
        if (mBody.m_OrgNo == 1)
        {
            //ブレーキ子タイヤを移動
            mBody.FJ.transform.localPosition = new Vector3(0, 0, FJOffset);

            //前面反転
            transform.localRotation = Quaternion.Euler(0, 180, 0);

            //オフセットON
            if (BodyOffset != null)
            {
                // Each step in this branch assigns an absolute value instead of adding to the old
                // one. Running Init again therefore leaves the car in the same state.
                BodyOffset.localPosition = new Vector3(0, 0, fBodyOffset);
            }

            //ブリッジOFF
            Bridgh_Obj.SetActive(false);

            // Because car 1 is reversed, the hoses are linked crosswise, left to right and right
            // to left. BackRen is not linked here.
            if (mBody.PrevTrainBody != null)
            {
                mBody.PrevTrainBody.mTrainBodyData.BackHolo.TargetHolo = BackHolo;
                mBody.PrevTrainBody.mTrainBodyData.BackL_Hose.TargetHolo = BackR_Hose;
                mBody.PrevTrainBody.mTrainBodyData.BackR_Hose.TargetHolo = BackL_Hose;
            }
        }
    }

    //編成作成時の処理
    public override void TrainOrgCreateComp()
    {
        base.TrainOrgCreateComp();

        if (mBody.m_OrgNo == 0)
        {
            for (int i = 0; i < LightObject.Length; i++)
            {
                LightObject[i].SetActive(true);
            }
            for (int i = 0; i < VolumeLight.Length; i++)
            {
                VolumeLight[i].gameObject.SetActive(true);
            }
            SetShowTailLight(false);
            OutLightMat[1].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
            // Car 0 leaves OutLightMat[0] unchanged. It dims the second material and gives the
            // third a warm tint at 1.3 times brightness.
            OutLightMat[2].SetColor(Define.Shader_EmissionColor, new Color(1.0f, 0.837f, 0.411f) * 1.3f);
        }
        else if (mBody.m_OrgNo == 1)
        {
            for (int i = 0; i < LightObject.Length; i++)
            {
                LightObject[i].SetActive(false);
            }
            for (int i = 0; i < VolumeLight.Length; i++)
            {
                VolumeLight[i].gameObject.SetActive(false);
            }
            SetShowTailLight(true);

            // Hides the rear car's first bogie model. SetCopyTrack below makes that bogie follow car
            // 0's second bogie, so the two cars appear to share one bogie. This needs BodyList to hold
            // at least two cars.
            mBody.pTrack(0).MdlTree.SetActive(false);

            OutLightMat[1].SetColor(Define.Shader_EmissionColor, Color.white * 1.3f);
            OutLightMat[2].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));

            // The track hookup indexes BodyList[0] and BodyList[1] directly, whichever car is
            // running this code. The collider is reparented to the same track of car 0.
            mTrainOrg.BodyList[1].pTrack(0).SetCopyTrack(mTrainOrg.BodyList[0].pTrack(1));
            mTrainOrg.BodyList[1].TrackCol.ChangeParentTrack(mTrainOrg.BodyList[0].pTrack(1));
        }

        // LightEmission must be at least as long as OutLightMat, or this indexing throws.
        for (int i = 0; i < OutLightMat.Length; i++)
        {
            LightEmission[i] = OutLightMat[i].GetColor(Define.Shader_EmissionColor);
        }
    }

    private float led_update_t = 5;
    private Vector2 led_uv = Vector2.zero;

    public override void UpdateProc(float t) {
        base.UpdateProc(t);

        led_update_t -= t;

        // The countdown starts at 5 and loses t on each call. Adding 5 keeps any overshoot, so
        // with t = 0.3 the switch happens after 17 calls, leaving 0.1 left over. The vertical
        // offset then goes from 0 to 0.5, and reaching 1 resets it to 0. The offset therefore
        // alternates between 0 and 0.5, and at most one switch happens per call.
        if (led_update_t <= 0) {
            led_update_t += 5;
            led_uv.y += 0.5f;
            if (led_uv.y >= 1) {
                led_uv.y = 0;
            }

            MeshTexList[0].Target.materials[MeshTexList[0].MatIndex].SetTextureOffset("_MainTex", led_uv);
        }
    }
}
