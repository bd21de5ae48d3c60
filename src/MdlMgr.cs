/*
 * Builds and serves a list of inactive model templates. CreateMdlList runs as a coroutine over the
 * stage table: for each row it makes a holder under MdlTree and loads the named prefab beneath it.
 * If the load works, the holder goes into MdlList with a 0 in MdlCnt. MdlCreate clones a template
 * by its MdlList index and counts the clone, so the two lists must stay the same length. A row
 * whose prefab fails is left out of MdlList, which shifts every later index relative to the table
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class MdlMgr : MonoBehaviour {

	//ゲーム中には切り離す
	public MdlInfo MdlInfoPrefab;

	public Transform MdlTree;

	public List<MdlInfo> MdlList;

	public List<int> MdlCnt;


	public List<mdl_list> mdl_list_data = new List<mdl_list>();

	//ゲーム始まって一回呼ばれるのみ
	public IEnumerator CreateMdlList(cGameMgr mgr, StageTblMgr tbl_mgr)
	{
		CreateMdlInfo(mgr);

		NGUITools.DestroyChildren(MdlTree);

		float start = Time.realtimeSinceStartup;

        mdl_list_data.Clear();
        // Copies every row, including rows whose prefab fails, so its count can exceed MdlList's.
        mdl_list_data.AddRange(tbl_mgr.MdlList);

		for (int i=0; i < tbl_mgr.MdlList.Length; ++i)
		{
			MdlInfo tmp_mdl = Instantiate(MdlInfoPrefab);
			tmp_mdl.name = tbl_mgr.MdlList[i].mdl_name;
			tmp_mdl.gameObject.transform.parent = MdlTree;
			tmp_mdl.gameObject.transform.localPosition = Vector3.zero;
			tmp_mdl.gameObject.transform.localRotation = Quaternion.identity;

			GameObject create_mdl = null;
			try {
				create_mdl = mgr.CreateObject ("prefab/" + tbl_mgr.MdlList[i].mdl_name, tmp_mdl.gameObject.transform);
			}
			catch(System.Exception e) {
				Debug.LogError(e.ToString() + " prefab/" + tbl_mgr.MdlList[i].mdl_name);
			}

			//存在する
			if (create_mdl != null)
			{
				create_mdl.SetActive(false);
				create_mdl.name = create_mdl.name.Replace("(Clone)", string.Empty);

				tmp_mdl.MdlPrefab = create_mdl;

				tmp_mdl.KasenChu = tbl_mgr.MdlList[i].kasenchu_mdl;

				tmp_mdl.MdlFlg = tbl_mgr.MdlList[i].flg;

				MdlList.Add(tmp_mdl);
				MdlCnt.Add(0);
			}
			else
			{
				Debug.LogError("prefab/" + tbl_mgr.MdlList[i].mdl_name + "Null!!");
				tmp_mdl.name = tbl_mgr.MdlList[i].mdl_name;
			}




            // Yields a frame once 16 ms have passed since the last yield, spreading the loading
            // over several frames.
            if (Time.realtimeSinceStartup - start >= 0.016f)
            {
                yield return null;
                start = Time.realtimeSinceStartup;
            }
        }



		yield break;
	}


    /// <summary>
    /// Pads mdl_list_data with default rows (flg 0, kasenchu_mdl -1) named after the extra MdlList
    /// entries, then strips "(Clone)" from every row name.
    /// </summary>
    public void ChkMdlList()
    {
        if (MdlList.Count > mdl_list_data.Count)
        {
            for (int i = 0; i < MdlList.Count; ++i)
            {
                if (i >= mdl_list_data.Count)
                {
                    mdl_list tmp_list = new mdl_list();
                    tmp_list.mdl_name = MdlList[i].name;
                    tmp_list.flg = 0;
                    tmp_list.kasenchu_mdl = -1;
                    mdl_list_data.Add(tmp_list);

                }
            }
        }

        for(int i=0; i < mdl_list_data.Count; ++i)
        {
            mdl_list_data[i].mdl_name = mdl_list_data[i].mdl_name.Replace("(Clone)", string.Empty);
        }
    }

	private void CreateMdlInfo(cGameMgr mgr)
	{
		if (MdlInfoPrefab == null)
		{
            MdlInfoPrefab = mgr.CreateObject("prefab/MdlInfo", transform).GetComponent<MdlInfo>();

			MdlInfoPrefab.name = "MdlInfoPrefab";
		}
	}


	public List<GameObject> GetAllMdl()
	{
		List<GameObject> ret_list = new List<GameObject>();

		for(int i=0; i < MdlList.Count; ++i)
			ret_list.Add(MdlList[i].MdlPrefab);

		return ret_list;
	}

	public void DeleteMdlList()
	{
        mdl_list_data.Clear();
		for (int i=0; i < MdlList.Count; ++i)
		{
			if (MdlList[i] == null)
				continue;

			// Destroys only the MdlInfo components here; their objects are removed in the sweep
			// below.
			DestroyImmediate(MdlList[i]);
			MdlList[i] = null;
		}
		MdlList = null;
		MdlCnt = null;

		System.GC.Collect ();

		MdlList = new List<MdlInfo>();
		MdlCnt = new List<int>();

		Transform[] tf_array = MdlTree.GetComponentsInChildren<Transform>();

		if (tf_array != null)
		{
			for(int i=0; i < tf_array.Length; ++i)
			{
				// Objects already destroyed along with a parent compare equal to null under
				// Unity's overloaded equality and are skipped; MdlTree itself is kept.
				if (tf_array[i] == null)
					continue;

				if (tf_array[i] == MdlTree.transform)
					continue;

				DestroyImmediate(tf_array[i].gameObject);
				tf_array[i] = null;
			}
		}

		tf_array = null;
	}

	public GameObject MdlCreate(int no, bool is_active = true, Transform parent = null)
	{
		if (no >= MdlList.Count || no < 0)
		{
			Debug.LogError ("MdlCreate Err!!");
			return null;
		}

		// Sets the template to the requested active state before cloning, because the clone copies
		// that state, then makes it inactive again. The clone takes the template's name, without
		// "(Clone)".
		MdlList[no].MdlPrefab.SetActive (is_active);

		GameObject create_mdl = GameObject.Instantiate (MdlList [no].MdlPrefab);
        cGameMgr.Instance.ChangeParent(parent,create_mdl.transform);

		create_mdl.name = MdlList [no].MdlPrefab.name;

		MdlList [no].MdlPrefab.SetActive (false);

		//作成数
		MdlCnt[no]++;

		return create_mdl;
	}

}
