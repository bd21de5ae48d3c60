/*
 * Holds a mode icon's meshes and slides its Offset child along z with a tween. Both ChangeIcon
 * overloads load a texture through MaterialMgr into one material slot of every mesh, either
 * MatIndex with "icon" plus index or a given slot and file name, and yield a frame whenever more
 * than 0.016 s of real time has passed. Start captures Offset's position, Select and Return
 * retarget the z tween, and Update applies it each frame it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModeSelIcon : MonoBehaviour
{
    public MeshRenderer[] Icon;
    public GameObject Offset;

    private cInter offset_z = new cInter();
    private Vector3 offset_vec = Vector3.zero;
    public int MatIndex = 1;

    private void Start()
    {
        // Seeds the tween at the current z; x and y are captured once here and kept from then on.
        offset_z.Set(Offset.transform.localPosition.z);
        offset_vec.x = Offset.transform.localPosition.x;
        offset_vec.y = Offset.transform.localPosition.y;
    }

    public IEnumerator ChangeIcon(int index)
    {
        float per_time = Time.realtimeSinceStartup;
        for (int i = 0; i < Icon.Length; i++)
        {
            // The same texture name is loaded for both the main and emission maps.
            Icon[i].materials[MatIndex].SetTexture(Define.Shader_MainTex, MaterialMgr.Instance.LoadTex("icon" + index.ToString(),FilterMode.Point));
            Icon[i].materials[MatIndex].SetTexture(Define.Shader_EmissionMap, MaterialMgr.Instance.LoadTex("icon" + index.ToString(), FilterMode.Point));

            if (Time.realtimeSinceStartup - per_time > 0.016f)
            {
                yield return null;
                per_time = Time.realtimeSinceStartup;
            }
        }
    }

    public IEnumerator ChangeIcon(int mat_index,string file_name)
    {
        float per_time = Time.realtimeSinceStartup;
        for (int i = 0; i < Icon.Length; i++)
        {
            Icon[i].materials[mat_index].SetTexture(Define.Shader_MainTex, MaterialMgr.Instance.LoadTex(file_name,FilterMode.Point));
            Icon[i].materials[mat_index].SetTexture(Define.Shader_EmissionMap, MaterialMgr.Instance.LoadTex(file_name, FilterMode.Point));

            if (Time.realtimeSinceStartup - per_time > 0.016f)
            {
                yield return null;
                per_time = Time.realtimeSinceStartup;
            }
        }
    }

    private void Update()
    {
        if (!offset_z.IsStop())
        {
            offset_z.UpDate(cGameMgr.Instance.MgrUpdate);
            offset_vec.z = offset_z.Get();
            // Only z changes; x and y come from the values captured in Start.
            Offset.transform.localPosition = offset_vec;
        }
    }

    public void Select()
    {
        offset_z.Set(cInter.eInter.eSub, 65.0f, 0.3f);
    }

    public void Return()
    {
        offset_z.Set(cInter.eInter.eAdd, 50.0f, 0.5f);
    }
}
