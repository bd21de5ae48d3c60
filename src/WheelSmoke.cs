/*
 * Scrolls the smoke texture of the wheel meshes. The materials are gathered from mMesh unless
 * already filled in, and UpdateUV writes one shared offset to each of them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 車輪の煙クラス
/// </summary>
public class WheelSmoke : MonoBehaviour
{
    public MeshRenderer[] mMesh;     //スモークのメッシュ
    public Material[] FireUV;        //スモークマテリアル
    [Button("GetMaterial", "マテリアル取得")]
    public int get_mat;
    //================================================================
    //エディタ用メソッド
    /////////////////////////////////////////////////////////////////
    private void GetMaterial()
    {
        FireUV.Initialize();
        List<Material> mat = new List<Material>();
        for(int i = 0;i<mMesh.Length;i++)
        {
            // Renderer.materials returns this renderer's own material instances, so offsets set
            // later change only these meshes.
            mat.AddRange(mMesh[i].GetComponent<Renderer>().materials);
        }
        FireUV = mat.ToArray();
    }
    /////////////////////////////////////////////////////////////////
    //関数
private void Awake()
    {
        // Collects only when the list is empty or its first slot is null; a filled list is kept as
        // it is.
        if(FireUV == null || FireUV.Length <= 0 || FireUV[0] == null)
        {
            GetMaterial();
        }
    }

    public void UpdateUV(Vector2 offset)
    {
        for (int j = 0; j < FireUV.Length; j++)
        {
            FireUV[j].SetTextureOffset("_MainTex", offset);
        }
    }
}
