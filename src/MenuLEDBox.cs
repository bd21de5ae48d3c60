/*
 * Drives one LED sign on the menu ring: two meshes sample a shared RenderTexture and a third shows
 * a home-number texture. Init stores the manager, assigns the RenderTexture to both meshes and
 * calls SetIndex, which picks the UV row for Index and loads the texture named "home" plus home_no
 * through MaterialMgr. Every 3 units of MgrUpdate time the title row toggles by EnglishOffset,
 * while the detail row stays fixed.
 */
using UnityEngine;

public class MenuLEDBox : ClassBase
{
    public MeshRenderer TitleMesh;
    public MeshRenderer DetailMesh;
    public MeshRenderer HomeNo;
    public Texture2D home_no_tex;
    public int Index;
    public float Offset;
    public Rect TitleUV;
    public Rect DetailUV;
    public float EnglishOffset;
    private int IsEnglish = 0;
    private float mTime = 0.0f;

    private void OnDestroy()
    {
        // The texture is shared through MaterialMgr under the name it was loaded with ("home" +
        // home_no); removing it there destroys it, once, for every box that shows it.
        if (MaterialMgr.Instance != null && home_no_tex != null)
            MaterialMgr.Instance.RemoveTex(home_no_tex.name);
    }

    public void Init(cGameMgr mgr, int index, RenderTexture tx, int home_no)
    {
        Mgr = mgr;
        // Half a row plus a small margin; e.g. Offset 0.1 gives 0.052, added to the title row
        // while IsEnglish is 1.
        EnglishOffset = (Offset / 2.0f + 0.002f);
        TitleMesh.material.SetTexture(Define.Shader_MainTex, tx);
        TitleMesh.material.SetTexture(Define.Shader_EmissionMap, tx);
        DetailMesh.material.SetTexture(Define.Shader_MainTex, tx);
        DetailMesh.material.SetTexture(Define.Shader_EmissionMap, tx);

        SetIndex(index, home_no);
    }

    public void SetIndex(int index, int home_no)
    {
        Index = index;

        //文字UVセット
        SetOffset();

        //ホーム番号UV
        home_no_tex = MaterialMgr.Instance.LoadTex("home" + home_no.ToString(),FilterMode.Point);
        HomeNo.material.SetTexture(Define.Shader_MainTex, home_no_tex);
        HomeNo.material.SetTexture(Define.Shader_EmissionMap, home_no_tex);
    }

    private void SetOffset()
    {
        Vector4 title_uv = Vector4.zero, detail_uv = Vector4.zero;
        title_uv.x = TitleUV.width;
        // Rows step by Offset per Index; e.g. height 0.05, Index 2, Offset 0.1 gives y = 0.25, or
        // 0.302 with the toggle on.
        title_uv.y = TitleUV.height + Index * Offset + EnglishOffset * IsEnglish;
        title_uv.z = TitleUV.width; title_uv.w = TitleUV.height;

        detail_uv.x = DetailUV.width;
        detail_uv.y = DetailUV.height + Index * Offset;
        detail_uv.z = DetailUV.width; detail_uv.w = DetailUV.height;

        TitleMesh.material.SetTextureOffset("_MainTex", title_uv);
        DetailMesh.material.SetTextureOffset("_MainTex", detail_uv);
    }

    private void Update()
    {
        mTime += cGameMgr.Instance.MgrUpdate;
        if (mTime >= 3.0f)
        {
            // Subtracting rather than zeroing keeps leftover time, so the 3-unit period does not
            // drift.
            mTime -= 3.0f;
            if (IsEnglish != 0)
                IsEnglish = 0;
            else
                IsEnglish = 1;

            SetOffset();
        }
    }
}
