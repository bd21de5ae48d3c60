/// <summary>
/// Builds and keeps placed the stage's AmbObj models, which hang off rails in numbered chains.
/// CreateStage starts the _CreateStage coroutine. It turns each non-null entry of
/// Mgr.mStageTblMgr.AmbList into one chain of objects made through MdlMgr and appends every object
/// to AmbList, yielding whenever a frame's time budget runs out. An object is found by the pair
/// (ParentAmbNo, ParentAmbIndex) through Search. UpdateIndex puts a chain head at its rail's origin
/// and each later link at the LastTrans of the link before it. After layout, rail blocks are
/// switched on while Koukoku textures are loaded and assigned, then switched off, and
/// CreateComp(true) fires.
/// </summary>
public class AmbMgr: ClassBase
{
    private MdlMgr mMdlMgr;
    private RailMgr mRailMgr;


    /// <summary>
    /// Holds every created AmbObj in creation order. An object's AmbIndex is its position here when
    /// it was added. Search scans the list and skips null entries.
    /// </summary>
    public System.Collections.Generic.List<AmbObj> AmbList = new System.Collections.Generic.List<AmbObj>();
    public System.Collections.Generic.List<AmbObj> CopyAmbObj = new System.Collections.Generic.List<AmbObj>();

    /// <summary>
    /// Starts as an empty lambda, so _CreateStage can invoke it even when nobody has subscribed.
    /// </summary>
    public System.Action<bool> CreateComp = (bool a) => { };//大元スタート
    
    /// <summary>
    /// RemoveKoukoku does nothing outside play mode, so destroying the manager in the editor leaves
    /// materials alone.
    /// </summary>
    private void OnDestroy()
    {
        this.RemoveKoukoku();
    }

    public void DeleteAmbList()
    {
        for (int i = 0; i < this.AmbList.Count; i++)
        {
            if (this.AmbList[i] == null)
            {
                continue;
            }
            // DestroyImmediate removes each object at once, before the list is replaced by a fresh
            // empty one.
            UnityEngine.Object.DestroyImmediate(this.AmbList[i].gameObject);
        }
        this.AmbList = new System.Collections.Generic.List<AmbObj>();
        System.GC.Collect();
    }

    /// <summary>
    /// A negative index is logged and ignored. An index at or past Count throws from the list
    /// indexer.
    /// </summary>
    public void Init(int index)
    {
        if (index < 0)
        {
            UnityEngine.Debug.LogError("AmbMgr Init Err!!");
            return;
        }
        this.Init(this.AmbList[index]);
    }


    /// <summary>
    /// Registers the manager, runs AutoSet once while InitFlg is false, recomputes direction only
    /// when a placement value moved, and reapplies the KasenChu scale. It then re-lays out p and
    /// every later link of its chain.
    /// </summary>
    public void Init(AmbObj p)
    {
        p.SetAmbMgr(this);
        if (p.InitFlg == false) p.CallAutoSet();
        // Recomputes only when a placement value differs from the stored old value.
        if (p.JointDir != p.old_joint_dir || p.BaseRot != p.old_base_rot || p.BasePos != p.old_base_pos || p.LengthPer != p.old_length_per)
        {
            p.UpDateDir(true);
        }
        if (p.mKasenChu != null)
        {
            p.mKasenChu.SetScale(p.KasenChuScale);
        }
        // p must be placed first, because the walk in UpdateChild copies each link's pose from the
        // previous link's LastTrans.
        this.UpdateIndex(p);
        this.UpdateChild(p);
    }


    //Game内
    public void CreateStage(MdlMgr m, RailMgr r)
    {
        this.mMdlMgr = m;
        this.mRailMgr = r;

        // _CreateStage reads the stage table and the loading bar through Mgr, so Mgr is taken from
        // the RailMgr when it is unset.
        if (Mgr == null)
        {
            this.Mgr = r.Mgr;
        }

        // Returns at once. Callers learn that the build finished through CreateComp.
        StartCoroutine(this._CreateStage());
    }

    private System.Collections.IEnumerator _CreateStage()
    {
        // Marks the start of a time budget. Whenever 0.016 s (about one frame at 60 fps) has
        // passed since the mark, the coroutine yields a frame and resets the mark.
        float start = UnityEngine.Time.realtimeSinceStartup;
        int amb_num = 0;
        //木配置を親から順番に作る
        if (Mgr.mStageTblMgr.AmbList != null)
        {
            // Each table entry becomes one chain. amb_num grows only for non-null entries, so
            // entries [A, null, B] give A chain 0 and B chain 1.
            for (int i = 0; i < Mgr.mStageTblMgr.AmbList.Length; i++)
            {
                if (Mgr.mStageTblMgr.AmbList[i] == null)
                {
                    UnityEngine.Debug.LogError("Mgr.mStageTblMgr.AmbList [i] Null!!" + i);
                    continue;
                }
                for (int j = 0; j < Mgr.mStageTblMgr.AmbList[i].datalist.Count; j++)
                {
                    int mdl_no = Mgr.mStageTblMgr.AmbList[i].datalist[j].mdl_no;
                    // A bad model number drops the rest of this chain, but amb_num still advances
                    // for the entry.
                    if (mdl_no < 0 || mdl_no >= this.mMdlMgr.MdlList.Count)
                    {
                        UnityEngine.Debug.LogError("CreateStage AmbMdl_no Err!!:" + i + " " + mdl_no);
                        break;
                    }
                    amb_data amb_data = Mgr.mStageTblMgr.AmbList[i].datalist[j];
                    // When MdlCreate returns null, the entry is skipped, and the next object's
                    // AmbIndex is still the list's count.
                    UnityEngine.GameObject g = this.mMdlMgr.MdlCreate(mdl_no, false, null);
                    if (g != null)
                    {
                        AmbObj amb_obj = g.GetComponent<AmbObj>();
                        if (amb_obj != null)
                        {
                            // Only the first entry of a chain gets a rail number. Later entries
                            // get -1 and are positioned from their chain neighbours instead.
                            if (j == 0)
                            {
                                amb_obj.ParentRailNo = Mgr.mStageTblMgr.AmbList[i].rail_no;
                                amb_obj.ParentAmbNo = amb_num;
                                amb_obj.ParentAmbIndex = -1;
                            }
                            else
                            {
                                amb_obj.ParentRailNo = -1;
                                amb_obj.ParentAmbNo = amb_num;
                                amb_obj.ParentAmbIndex = j - 1;
                            }
                            amb_obj.MdlNo = mdl_no;
                            // This assignment decides ParentAmbIndex, taking it from the table's
                            // parentindex. A head that finds its rail gets -1 later, in
                            // UpdateIndex.
                            amb_obj.ParentAmbIndex = amb_data.parentindex;
                            amb_obj.BasePos = amb_data.offsetpos;
                            amb_obj.BaseRot = amb_data.dir;
                            amb_obj.JointDir = amb_data.joint_dir;
                            amb_obj.LengthPer = amb_data.per;
                            amb_obj.KasenChuScale = amb_data.size_per;
                            if (amb_obj.mKasenChu != null)
                            {
                                amb_obj.mKasenChu.SetScale(amb_obj.KasenChuScale);
                            }
                            amb_obj.AmbIndex = this.AmbList.Count;
                            // Tags the name with table and chain positions for error logs. For
                            // example, the second object of entry 3 gets "[3-1]".
                            amb_obj.name += "[" + i.ToString() + "-" + j.ToString() + "]";
                            // These calls must run before the object is added, because SetKoukoku
                            // later reads mKoukoku from every object in the list.
                            amb_obj.GetKoukoku();
                            amb_obj.GetSkinnedMeshRenderer();
                            amb_obj.ReBounds();
                            this.AmbList.Add(amb_obj);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("amb_obj Err!!");
                        }
                    }

                    if (UnityEngine.Time.realtimeSinceStartup - start >= 0.016f)
                    {
                        yield return null;
                        start = UnityEngine.Time.realtimeSinceStartup;

                    }
                }
                amb_num++;
                // Progress is i divided by the entry count, so with 10 entries the last update
                // reports 0.9.
                Mgr.mLoadingBar.Set((float)i / Mgr.mStageTblMgr.AmbList.Length, 0.1f);
                if (UnityEngine.Time.realtimeSinceStartup - start >= 0.016f)
                {
                    yield return null;
                    start = UnityEngine.Time.realtimeSinceStartup;
                }
            }
        }
        // Waits until every object is placed. _UpdateAll then overwrites the loading bar with its
        // own fraction.
        yield return StartCoroutine(this._UpdateAll());
        start = UnityEngine.Time.realtimeSinceStartup;

        for (int i = 0; i < this.mRailMgr.BlockList.Count; i++)
        {
            // Rail blocks stay active from here until the loop after texture assignment switches
            // them off again.
            this.mRailMgr.BlockList[i].SetActive(true);

            if (UnityEngine.Time.realtimeSinceStartup - start >= 0.016f)
            {
                yield return null;
                start = UnityEngine.Time.realtimeSinceStartup;

            }
        }
        yield return null;//更新できないオブジェクトがあるので、1フレ待ち
        // Textures are loaded and assigned only in play mode. The blocks are deactivated in either
        // case.
        if(UnityEngine.Application.isPlaying)
        {
            if(this.mRailMgr != null && this.mRailMgr.mKoukoku2x1 != null)
            {
                // The 2x1 load finishes before the 1x1 load starts, and both finish before
                // SetKoukoku reads textures from them.
                yield return StartCoroutine(this.mRailMgr.mKoukoku2x1.Load("img_2x1"));
            }
            if (this.mRailMgr != null && this.mRailMgr.mKoukoku1x1 != null)
            {
                yield return StartCoroutine(this.mRailMgr.mKoukoku1x1.Load("img_1x1"));
            }
            if(this.mRailMgr != null)
            {
                this.SetKoukoku();
            }
        }

        for (int i = 0; i < this.mRailMgr.BlockList.Count; i++)
        {
            this.mRailMgr.BlockList[i].SetActive(false);
            if (UnityEngine.Time.realtimeSinceStartup - start >= 0.016f)
            {
                yield return null;
                start = UnityEngine.Time.realtimeSinceStartup;
            }
        }

        if (this.CreateComp != null)
        {
            CreateComp(true);
        }
        yield break;
    }

    /// <summary>
    /// For each KoukokuData whose MeshRenderer has a material at MatIndex, picks a random texture
    /// of its type and sets it as both the main texture and the emission map. Any other type gets a
    /// null texture.
    /// </summary>
    private void SetKoukoku()
    {
        for (int i = 0; i < this.AmbList.Count; i++)
        {
            // The try block wraps each object, so a failing object is logged with its rail index,
            // or NoParent, and the rest are still processed.
            try
            {
                if (this.AmbList[i].mKoukoku != null)
                {
                    for (int j = 0; j < this.AmbList[i].mKoukoku.Length; j++)
                    {
                        if (this.AmbList[i].mKoukoku[j] != null && this.AmbList[i].mKoukoku[j].Mesh != null && this.AmbList[i].mKoukoku[j].Mesh.materials != null && this.AmbList[i].mKoukoku[j].Mesh.materials.Length > this.AmbList[i].mKoukoku[j].MatIndex)
                        {
                            var materials = this.AmbList[i].mKoukoku[j].Mesh.materials;
                            UnityEngine.Texture2D tex = null;
                            if (this.AmbList[i].mKoukoku[j].KoukokuType == Define.eKoukoku.e2x1)
                            {
                                tex = this.mRailMgr.mKoukoku2x1.GetRandTex();
                            }
                            else if (this.AmbList[i].mKoukoku[j].KoukokuType == Define.eKoukoku.e1x1)
                            {
                                tex = this.mRailMgr.mKoukoku1x1.GetRandTex();
                            }
                            materials[this.AmbList[i].mKoukoku[j].MatIndex].SetTexture(Define.Shader_MainTex, tex);
                            materials[this.AmbList[i].mKoukoku[j].MatIndex].SetTexture(Define.Shader_EmissionMap, tex);
                            // Renderer.materials hands back an array copy, so the edited array has
                            // to be assigned back to take effect.
                            this.AmbList[i].mKoukoku[j].Mesh.materials = materials;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                if (this.AmbList[i].ParentRail != null)
                {
                    UnityEngine.Debug.LogError(e.Message + i.ToString() + " " + this.AmbList[i].ParentRail.RailIndex);
                }
                else
                {
                    UnityEngine.Debug.LogError(e.Message + i.ToString() + " NoParent");
                }
            }
        }
    }

    /// <summary>
    /// In play mode, destroys the material in slot MatIndex of each e2x1 KoukokuData and writes the
    /// array back with that slot null. Entries of type e1x1 are left untouched.
    /// </summary>
    private void RemoveKoukoku()
    {
        if (UnityEngine.Application.isPlaying)
        {
            for (int i = 0; i < this.AmbList.Count; i++)
            {
                try
                {
                    if (this.AmbList[i].mKoukoku != null)
                    {
                        for (int j = 0; j < this.AmbList[i].mKoukoku.Length; j++)
                        {
                            if (this.AmbList[i].mKoukoku[j] != null && this.AmbList[i].mKoukoku[j].KoukokuType == Define.eKoukoku.e2x1 && this.AmbList[i].mKoukoku[j].Mesh != null && this.AmbList[i].mKoukoku[j].Mesh.materials != null && this.AmbList[i].mKoukoku[j].Mesh.materials.Length > this.AmbList[i].mKoukoku[j].MatIndex)
                            {
                                var materials = this.AmbList[i].mKoukoku[j].Mesh.materials;
                                UnityEngine.Object.DestroyImmediate(materials[this.AmbList[i].mKoukoku[j].MatIndex]);
                                materials[this.AmbList[i].mKoukoku[j].MatIndex] = null;
                                this.AmbList[i].mKoukoku[j].Mesh.materials = materials;
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError(e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Runs the same placement as _UpdateAll, but in one call without yielding. The RailMgr is
    /// fetched from this GameObject when CreateStage has not set it.
    /// </summary>
    public void UpdateAll()
    {
        if (this.mRailMgr == null)
        {
            this.mRailMgr = base.GetComponent<RailMgr>();
        }
        for (int i = 0; i < this.AmbList.Count; i++)
        {
            this.UpdateIndex(i);
        }

    }

    /// <summary>
    /// Places every object in list order while updating the loading bar. It yields on the same
    /// 0.016 s budget as _CreateStage.
    /// </summary>
    private System.Collections.IEnumerator _UpdateAll()
    {
        if (this.mRailMgr == null)
        {
            this.mRailMgr = base.GetComponent<RailMgr>();
        }

        float start = UnityEngine.Time.realtimeSinceStartup;
        for (int i = 0; i < this.AmbList.Count; i++)
        {
            this.UpdateIndex(i);
            Mgr.mLoadingBar.Set((float)i / this.AmbList.Count, 0.1f);
            if (UnityEngine.Time.realtimeSinceStartup - start >= 0.016f)
            {
                yield return null;
                start = UnityEngine.Time.realtimeSinceStartup;

            }
        }
        yield break;
    }

    private void UpdateIndex(int index)
    {
        if (this.mRailMgr == null)
        {
            this.mRailMgr = base.GetComponent<RailMgr>();
        }
        this.UpdateIndex(this.AmbList[index]);
    }

    /// <summary>
    /// A head (ParentRailNo of 0 or more) is parented to its rail at zero local position and
    /// rotation, and given ParentAmbIndex -1 so that Search(no, -1) finds it. Any other object
    /// takes the link at ParentAmbIndex - 1 as ParentAmb, goes under the head's parent, and copies
    /// that link's LastTrans world pose. For example, index 2 follows index 1, and index 0 follows
    /// the head.
    /// </summary>
    private void UpdateIndex(AmbObj p)
    {
        p.SetAmbMgr(this);
        if (p.ParentRailNo >= 0)
        {
            // An out-of-range rail number is logged. The object is still zeroed relative to
            // whatever parent it already has.
            if (p.ParentRailNo >= this.mRailMgr.RailList.Count)
            {
                UnityEngine.Debug.LogError("Amb UpdateAll " + p.name + "Err!!");
            }
            else
            {
                p.ParentRail = this.mRailMgr.RailList[p.ParentRailNo];
                p.transform.parent = this.mRailMgr.RailList[p.ParentRailNo].transform;
                p.gameObject.SetActive(true);
                p.ParentAmbIndex = -1;
            }
            p.transform.localPosition = UnityEngine.Vector3.zero;
            p.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
        }
        else
        {
            AmbObj ParentAmb = this.Search(p.ParentAmbNo, p.ParentAmbIndex - 1);
            if (ParentAmb != null)
            {
                p.ParentAmb = ParentAmb;
                AmbObj parent = this.Search(p.ParentAmbNo, -1);
                if (parent != null)
                {
                    p.transform.parent = parent.transform.parent;
                    p.gameObject.SetActive(true);
                }

                if (p.transform.parent == null)
                {
                    UnityEngine.Debug.LogError("p.transform.parent Null!! " + p.name);
                }
                if (p.ParentAmb != null)
                {
                    p.transform.position = p.ParentAmb.LastTrans.position;
                    p.transform.rotation = p.ParentAmb.LastTrans.rotation;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("UpdateIndex Err!! " + p.name + " " + p.ParentAmbNo + "/" + (p.ParentAmbIndex - 1));
            }
        }
        // Placement runs with flg true here. The chain walk below calls UpDateDir with the default
        // false.
        p.UpDateDir(true);
    }

    public void UpdateChild(AmbObj p)
    {
        this.UpdateIndex(p.ParentAmbNo, p.ParentAmbIndex);
    }
    /// <summary>
    /// Walks indices index, index+1, … up to 998, stopping at the first index with no object. A gap
    /// therefore leaves later links untouched. It reuses the ParentRail and ParentAmb references
    /// already stored rather than resolving numbers again.
    /// </summary>
    public void UpdateIndex(int no, int index)
    {
        for (int i = index; i < 999; i++)
        {
            AmbObj p = this.Search(no, i);
            if (p == null)
            {
                break;
            }
            if (p.ParentRail != null)
            {
                p.transform.parent = p.ParentRail.transform;
                p.gameObject.SetActive(true);
                p.transform.localPosition = UnityEngine.Vector3.zero;
                p.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
            }
            if (p.ParentAmb != null)
            {
                AmbObj parent = this.Search(no, -1);
                if (parent != null)
                {
                    p.transform.parent = parent.transform.parent;
                    p.gameObject.SetActive(true);
                }
                p.transform.position = p.ParentAmb.LastTrans.position;
                p.transform.rotation = p.ParentAmb.LastTrans.rotation;
            }
            p.UpDateDir();
        }
    }

    /// <summary>
    /// Returns the first non-null object matching both the chain number and the index, or null when
    /// none matches.
    /// </summary>
    public AmbObj Search(int amb, int index)
    {
        for (int j = 0; j < this.AmbList.Count; j++)
        {
            if (this.AmbList[j] == null)
            {
                continue;
            }
            if (this.AmbList[j].ParentAmbNo == amb && this.AmbList[j].ParentAmbIndex == index)
            {
                return this.AmbList[j];
            }
        }
        return null;
    }
}
