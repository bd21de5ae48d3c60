/*
 * Sets up one car of an H2000 train according to its position number m_OrgNo. When the body data
 * is initialised, Init moves the car's parts for its role and points the previous car's rear Holo
 * connectors at this car. When the train formation is complete, TrainOrgCreateComp loads this
 * car's number textures, picks which end boxes and lights are visible, and sets the emission of
 * the three outer light materials. It then stores those colours in LightEmission. BlindAtk toggles
 * the tail light of car 7 only.
 */
using UnityEngine;

public class H2000Body : TrainBodyData {
    [Header("H2000Body")]
    public GameObject FrontBox;
    public GameObject BackBox;
    public GameObject BreakeBox;
    public MeshRenderer BodyNo;
    public GameObject KanbanTree;

    /// <summary>
    /// The base initialisation runs before Init, which reads mBody and its PrevTrainBody.
    /// </summary>
    public override void InitTrainBodyData(TrainOrg p)
    {
        base.InitTrainBodyData(p);
        Init();
    }

    //編成作成時の処理
    public override void TrainOrgCreateComp()
    {
        base.TrainOrgCreateComp();
        // Texture names are built from the car number. For car 3 the main and emission maps load
        // "h2000_3" and the bump map loads "h2000n_3". The same texture is used for both the main
        // and emission slots.
        if (BodyNo != null)
        {
            BodyNo.material.SetTexture(Define.Shader_MainTex, cGameMgr.Instance.mMaterialMgr.LoadTex("h2000_" + mBody.m_OrgNo.ToString(), FilterMode.Bilinear));
            BodyNo.material.SetTexture(Define.Shader_EmissionMap, cGameMgr.Instance.mMaterialMgr.LoadTex("h2000_" + mBody.m_OrgNo.ToString(), FilterMode.Bilinear));
            BodyNo.material.SetTexture(Define.Shader_BumpMap, cGameMgr.Instance.mMaterialMgr.LoadTex("h2000n_" + mBody.m_OrgNo.ToString(), FilterMode.Bilinear));
        }

        // Only cars 0, 3, 4 and 7 are configured here. Any other number leaves the boxes, lights
        // and outer light colours as they were before this call.
        if (mBody.m_OrgNo == 0)
        {
            FrontBox.SetActive(true);
            BackBox.SetActive(false);
            BreakeBox.SetActive(false);
            for (int i = 0; i < LightObject.Length; i++)
            {
                LightObject[i].SetActive(true);
            }
            for (int i = 0; i < VolumeLight.Length; i++)
            {
                VolumeLight[i].gameObject.SetActive(true);
            }
            SetShowTailLight(false);
            // Each configured branch writes OutLightMat[0] to [2], so the array needs at least
            // three materials. Car 0 gets its head lights on, at 5, 3 and 5 times white.
            OutLightMat[0].SetColor(Define.Shader_EmissionColor, Color.white * 5);
            OutLightMat[1].SetColor(Define.Shader_EmissionColor, Color.white * 3);
            OutLightMat[2].SetColor(Define.Shader_EmissionColor, Color.white * 5);
        }
        else if (mBody.m_OrgNo == 3)
        {
            if (KanbanTree != null)
            {
                KanbanTree.SetActive(false);
            }
            FrontBox.SetActive(false);
            BackBox.SetActive(true);
            BreakeBox.SetActive(false);
            for (int i = 0; i < LightObject.Length; i++)
            {
                LightObject[i].SetActive(false);
            }
            for (int i = 0; i < VolumeLight.Length; i++)
            {
                VolumeLight[i].gameObject.SetActive(false);
            }
            SetShowTailLight(false);
            // Car 3 is reversed, so it shows BackBox, but it keeps its tail light off and dims all
            // three outer lights to 0.2 grey. Car 7 uses the same layout but turns its tail light
            // on and makes the third material red.
            OutLightMat[0].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
            OutLightMat[1].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
            OutLightMat[2].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
        }
        else if (mBody.m_OrgNo == 4)
        {
            if (KanbanTree != null)
            {
                KanbanTree.SetActive(false);
            }
            FrontBox.SetActive(true);
            BackBox.SetActive(false);
            BreakeBox.SetActive(false);
            for (int i = 0; i < LightObject.Length; i++)
            {
                LightObject[i].SetActive(false);
            }
            for (int i = 0; i < VolumeLight.Length; i++)
            {
                VolumeLight[i].gameObject.SetActive(false);
            }
            SetShowTailLight(false);
            OutLightMat[0].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
            OutLightMat[1].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
            OutLightMat[2].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
        }
        else if (mBody.m_OrgNo == 7)
        {
            FrontBox.SetActive(false);
            BackBox.SetActive(true);
            BreakeBox.SetActive(false);
            for (int i = 0; i < LightObject.Length; i++)
            {
                LightObject[i].SetActive(false);
            }
            for (int i = 0; i < VolumeLight.Length; i++)
            {
                VolumeLight[i].gameObject.SetActive(false);
            }
            SetShowTailLight(true);
            OutLightMat[0].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
            OutLightMat[1].SetColor(Define.Shader_EmissionColor, new Color(0.2f, 0.2f, 0.2f));
            OutLightMat[2].SetColor(Define.Shader_EmissionColor, Color.red);
        }

        // The final emission colours are copied into LightEmission, one entry per material.
        // LightEmission must be at least as long as OutLightMat, or this indexing throws.
        for (int i = 0; i < OutLightMat.Length; i++)
        {
            LightEmission[i] = OutLightMat[i].GetColor(Define.Shader_EmissionColor);
        }
    }

    /// <summary>
    /// Cars 0 and 4 only shift their second track by 0.1. Cars 3 and 7 are turned around. Every
    /// other number takes the default branch, which applies the body, bogie and pantograph offsets.
    /// </summary>
    private void Init() {
        switch (mBody.m_OrgNo) {
            //先頭車の処理
            case 0:
            case 4:
                //車輪を約0.1mほど前へ移動させる
                mBody.pTrack(1).TrackOffset = 0.1f;
                break;

            //最後尾車
            case 3:
           // Because the car is rotated 180 degrees, its back connectors face the previous car.
           // The previous car's left hose is therefore linked to this car's right hose, and the
           // right hose to the left.
           case 7:
                //前面反転
                transform.localRotation = Quaternion.Euler(0, 180, 0);
                //ポイント
                if (mBody.PrevTrainBody != null)
                {
                    mBody.PrevTrainBody.mTrainBodyData.BackHolo.TargetHolo = BackHolo;
                    mBody.PrevTrainBody.mTrainBodyData.BackRen.TargetHolo = BackRen;
                    mBody.PrevTrainBody.mTrainBodyData.BackL_Hose.TargetHolo = BackR_Hose;
                    mBody.PrevTrainBody.mTrainBodyData.BackR_Hose.TargetHolo = BackL_Hose;
                }
                break;

            default:
                //オフセットON
                if (BodyOffset != null)
                {
                    // These offsets are added to the current positions rather than assigned.
                    // Calling Init twice on the same car would shift the body, FJ, BJ and
                    // PantaTree twice.
                    BodyOffset.localPosition += new Vector3(0, 0, fBodyOffset);
                    mBody.FJ.transform.localPosition += new Vector3(0, 0, FJOffset);
                    mBody.BJ.transform.localPosition += new Vector3(0, 0, BJOffset);
                    mBody.PantaTree.transform.localPosition += new Vector3(0, 0, PantaOffset);
                }
                //ポイント
                if (mBody.PrevTrainBody != null)
                {
                    // A car that is not reversed joins the previous car with its front connectors,
                    // matching left to left and right to right.
                    mBody.PrevTrainBody.mTrainBodyData.BackHolo.TargetHolo = FrontHolo;
                    mBody.PrevTrainBody.mTrainBodyData.BackRen.TargetHolo = FrontRen;
                    mBody.PrevTrainBody.mTrainBodyData.BackL_Hose.TargetHolo = FrontL_Hose;
                    mBody.PrevTrainBody.mTrainBodyData.BackR_Hose.TargetHolo = FrontR_Hose;
                }
                break;
        }
    }

    //カマボコ
    public override void BlindAtk(bool flg)
    {
        base.BlindAtk(flg);
        // Only car 7 reacts. Its tail light is shown when flg is false and hidden when flg is
        // true.
        switch (mBody.m_OrgNo)
        {
            case 7:
                SetShowTailLight(!flg);
                break;

            default:
                break;
        }
    }
}
