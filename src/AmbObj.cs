/// <summary>
/// Models one placed object built on JointMdl. It holds its rail or the previous chain link, plus
/// its Kasen, KasenChu, flash, Koukoku, Ekihyo and rain-particle parts. AmbMgr fills its numbering
/// and placement fields, runs AutoSet once through CallAutoSet, and calls UpDateDir after each
/// move. UpdateChild turns the ParentRail or ParentAmb reference back into numbers and asks AmbMgr
/// to re-lay out the chain. Rain is paused and resumed through particle simulation speed.
/// </summary>
public class AmbObj: JointMdl
{
    public Rail ParentRail;
    public AmbObj ParentAmb;

    public Kasen[] KasenObject;
    public KasenChu mKasenChu;
    public FlashObject[] mFlashObject;
    public KoukokuData[] mKoukoku;
    public Ekihyo[] mEkihyo;
    public UnityEngine.ParticleSystem[] mRainParticle;
    public int ParentRailNo = -1;
    public int ParentAmbNo = -1;
    public int ParentAmbIndex = -1;
    public int AmbIndex = -1;
    public int MdlNo = -1;
    public float KasenChuScale = 1.0f;

    public bool AutoSetFlg = false;
    public bool InitFlg = false;

    private AmbMgr mAmbMgr;

    /// <summary>
    /// Fills a missing Mesh with the MeshRenderer on the same GameObject as that KoukokuData.
    /// </summary>
    public void GetKoukoku()
    {
        // Inactive ones count: AmbMgr calls this while the new object is still inactive (MdlCreate).
        this.mKoukoku = base.transform.GetComponentsInChildren<KoukokuData>(true);
        if(mKoukoku != null)
        {
            for (int i = 0; i < mKoukoku.Length; i++)
            {
                if(mKoukoku[i].Mesh == null)
                {
                    mKoukoku[i].Mesh = mKoukoku[i].GetComponent<UnityEngine.MeshRenderer>();
                }
            }
        }
    }

    private void OnEnable()
    {
        // While it rains, rain runs again whenever the object is enabled.
        if(cGameMgr.Instance.FlgChk(Define.MGR_FLG_RAIN))
        {
            this.StartParticle();
        }
    }

    /// <summary>
    /// A simulation speed of 0 freezes the particles where they are instead of clearing them, and 1
    /// resumes normal speed.
    /// </summary>
    public void StartParticle()
    {
        for(int i = 0; i < mRainParticle.Length; i++)
        {
            var main = mRainParticle[i].main;
            main.simulationSpeed = 1;
        }
    }
    public void StopParticle()
    {
        for (int i = 0; i < mRainParticle.Length; i++)
        {
            var main = mRainParticle[i].main;
            main.simulationSpeed = 0;
        }
    }

    public void SetAmbMgr(AmbMgr p)
    {
        this.mAmbMgr = p;
    }

    public void CallAutoSet()
    {
        this.AutoSetFlg = false;
        this.AutoSet();
    }
    private void AutoSet()
    {
        this.GetJointTransForm();
        this.old_joint_dir = UnityEngine.Vector3.zero;
        this.UpDateJointDir();
        this.UpdateOffsetPos(false);
        this.UpdateBaseRot(false);
        // Once InitFlg is set, AmbMgr.Init skips AutoSet for this object.
        this.InitFlg = true;
    }

    public void SetParentRail(int r)
    {
        this.ParentRailNo = r;
    }

    /// <summary>
    /// Updates offset, then rotation (passing flg), then joint direction. It records JointDir in
    /// old_joint_dir so AmbMgr.Init sees no change until the direction moves again, then aims every
    /// Kasen.
    /// </summary>
    public void UpDateDir(bool flg = false)
    {
        this.UpdateOffsetPos(false);
        this.UpdateBaseRot(flg);
        {
            this.UpDateJointDir();
            this.old_joint_dir = this.JointDir;
        }
        this.UpdateKasenDir();
    }

    /// <summary>
    /// A rail takes priority: setting it clears ParentAmb, so the second block is skipped. A head
    /// gets its own AmbIndex as its chain number. A link copies its parent's chain number and takes
    /// the parent's index plus one, so a link after index 0 gets 1.
    /// </summary>
    public void UpdateChild()
    {
        if (this.ParentRail != null)
        {
            this.ParentRailNo = this.ParentRail.RailIndex;
            this.ParentAmbNo = this.AmbIndex;
            this.ParentAmbIndex = -1;
            this.ParentAmb = null;
        }
        if (this.ParentAmb != null)
        {
            this.ParentRail = null;
            this.ParentRailNo = -1;
            this.ParentAmbNo = this.ParentAmb.ParentAmbNo;
            this.ParentAmbIndex = this.ParentAmb.ParentAmbIndex + 1;
        }
        if (this.mAmbMgr == null)
        {
            UnityEngine.Debug.LogError("UpdateChild Err!!");
            return;
        }
        this.mAmbMgr.UpdateChild(this);
    }

    private void UpdateKasenDir()
    {
        for (int i = 0; i < KasenObject.Length; i++)
        {
            this.KasenObject[i].SetDir();
        }

    }
}
