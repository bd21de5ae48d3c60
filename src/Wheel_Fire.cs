/*
 * Plays a one-shot spark effect by scrolling the texture offset of the spark meshes' materials.
 * Init arms the scroll, and Update advances it by the manager step times rate. Once the scroll
 * stops, the object is either destroyed or only deactivated, depending on IsDestory.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 車輪の火花のクラス
/// </summary>
public class Wheel_Fire : MonoBehaviour
{
    public MeshRenderer[] mMesh;     //分解した火花のポリゴンメッシュ配列
    public Material[] FireUV;        //火花のテクスチャUV用
    Vector2 UV_Offset;               //テクスチャオフセット
    public bool IsDestory;           //終了時にDestroyにするかどうか
    cInter m_Fire_UV = new cInter(); //UVアニメ用インターポーレーション
    [Button("GetMaterial", "マテリアル取得")]
    public int get_mat;
    public float rate = 1f;
    private void GetMaterial()
    {
        FireUV.Initialize();
        List<Material> mat = new List<Material>();
        for (int i = 0; i < mMesh.Length; i++)
        {
            mat.AddRange(mMesh[i].GetComponent<Renderer>().materials);
        }
        FireUV = mat.ToArray();
    }
    //////////////////////////////////////////////////////////////////
    //関数
    private void Awake()
    {
        if(FireUV == null || FireUV.Length <= 0 || FireUV[0] == null)
        {
            GetMaterial();
        }
    }

    public void Init()
    {
        // Called before each play: the offset then runs from 0 to -1 over 1 time unit divided by
        // rate, so rate 2 finishes in 0.5.
        m_Fire_UV.Set(cInter.eInter.eSub, 0, 1, 1);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateUV(cGameMgr.Instance.MgrUpdate * rate);
    }

    public void UpdateUV(float t)
    {
        m_Fire_UV.UpDate(t);
        if (m_Fire_UV.IsStop())
        {
            // Returns before touching the offset, so the last offset written stays on the
            // materials. A deactivated effect can play again after another Init.
            if(IsDestory)Destroy(gameObject);
            else gameObject.SetActive(false);
            return;
        }
        UV_Offset.y = -m_Fire_UV.Get();
        for (int j = 0; j < FireUV.Length; j++)
        {
            FireUV[j].SetTextureOffset("_MainTex", UV_Offset);
        }
    }
}
