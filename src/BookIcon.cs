/*
 * Drives one book icon on the selection ring. Each frame it spins a rotation pivot, can bob two
 * parts in opposite vertical directions, and plays uniform scale tweens over every ScaleObject.
 * Init records the story index, zeroes the scale and shows the open or closed mesh set from save
 * data. Show, Hide, EnterScale and CanselScale each replace the two scale segments and restart
 * them from the current value. ChangeImage puts textures looked up by index onto the open and
 * closed meshes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BookIcon : ClassBase
{
    public Transform Rot;
    public Transform PosY1;
    public Transform PosY2;
    /// <summary>
    /// When false, Update skips the bobbing entirely and PosY1 and PosY2 stay where they are.
    /// </summary>
    public bool IsPosY;
    public GameObject[] ScaleObject;
	public MeshRenderer[] BookMesh;
	public MeshRenderer[] NoneMesh;

    /// <summary>
    /// OpenBook shows these only when the story is cleared; CloseBook always hides them.
    /// </summary>
    public GameObject[] ClearObject;

	/// <summary>
	/// Second open and closed mesh set, textured by the two-index ChangeImage. OpenBook and
	/// CloseBook skip it when it is null.
	/// </summary>
	public MeshRenderer[] Book2Mesh;
	public MeshRenderer[] None2Mesh;

    cListInter RotY = new cListInter();
    cListInter PosY = new cListInter();
    /// <summary>
    /// 360*3 is three full turns for the first segment; the second segment runs back from ToAngle
    /// to 0.
    /// </summary>
    public float ToAngle = 360*3;
    public float RotTime = 15f;
    public float PosY_From = 0.5f;
    public float PosY_To = 1.5f;
    public float PosY_Time = 5f;

    /// <summary>
    /// Reused each frame; all three axes are set from the same CubeScale value, so the scale is
    /// uniform.
    /// </summary>
    Vector3 scale;

    cListInter CubeScale = new cListInter();
    public float Book_Size = 1.6f;

    public Define.eStory StoryIndex;

    /// <summary>
    /// Builds the three tweens once. RotY and PosY are two-segment loops that go out and back.
    /// CubeScale is parked at Book_Size and marked ended, so Update leaves the scale alone until a
    /// Show, Hide, Enter or Cansel call restarts it.
    /// </summary>
    void Awake () {
        RotY.Create(2);
        RotY.Set(0, cInter.eInter.eAddSub,  0, ToAngle, RotTime);
        RotY.Set(1, cInter.eInter.eAddSub, ToAngle, 0, RotTime);
        RotY.SetLoop(true);
        PosY.Create(2);
        PosY.Set(0, cInter.eInter.eAddSub, PosY_From, PosY_To, PosY_Time);
        PosY.Set(1, cInter.eInter.eAddSub, PosY_From, PosY_Time);
        PosY.SetLoop(true);

        CubeScale.Create(2);
        CubeScale.Set(0, Book_Size);
        CubeScale.Set(1, Book_Size);
        CubeScale.SetEnd();
	}

    void Update()
    {
        if (IsPosY)
        {
            PosY.UpDate(cGameMgr.Instance.MgrUpdate);
            PosY1.localPosition = new Vector3(0, PosY.Get(), 0);
            // PosY2 mirrors PosY1 by negating the same value, e.g. 1.0 puts PosY1 at +1 and PosY2
            // at -1.
            PosY2.localPosition = new Vector3(0, -PosY.Get(), 0);
        }

        // Rotation and scale advance only while their tweens report not ended, so an idle
        // CubeScale leaves localScale untouched.
        if(!RotY.IsEnd()){
            RotY.UpDate(cGameMgr.Instance.MgrUpdate);
            Rot.localRotation = Quaternion.Euler( 0, RotY.Get(), 0 );
        }

        if (!CubeScale.IsEnd())
        {
            CubeScale.UpDate(cGameMgr.Instance.MgrUpdate);
            scale.x = CubeScale.Get();
            scale.y = CubeScale.Get();
            scale.z = CubeScale.Get();
            for (int i = 0; i < ScaleObject.Length; ++i){
                ScaleObject[i].transform.localScale = scale;
            }
        }
    }

	/// <summary>
	/// Switches to the open state: open meshes on, closed placeholders off, clear markers following
	/// is_clear. Only the second mesh set is null-checked; BookMesh, NoneMesh and ClearObject must
	/// be assigned.
	/// </summary>
	public void OpenBook(bool is_clear)
	{
		for (int i = 0; i < BookMesh.Length; ++i){
			BookMesh[i].gameObject.SetActive(true);
		}
		for (int i = 0; i < NoneMesh.Length; ++i) {
			NoneMesh[i].gameObject.SetActive(false);
		}
        for (int i = 0; i < ClearObject.Length; ++i)
        {
            ClearObject[i].SetActive(is_clear);
        }
        if (Book2Mesh != null)
        {
            for (int i = 0; i < Book2Mesh.Length; ++i)
            {
                Book2Mesh[i].gameObject.SetActive(true);
            }
        }
        if (None2Mesh != null)
        {
            for (int i = 0; i < None2Mesh.Length; ++i)
            {
                None2Mesh[i].gameObject.SetActive(false);
            }
        }

    }

	/// <summary>
	/// Reverse of OpenBook, except that the clear markers are hidden whatever the clear state.
	/// </summary>
	public void CloseBook()
	{
		for (int i = 0; i < BookMesh.Length; ++i){
			BookMesh[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < NoneMesh.Length; ++i) {
			NoneMesh[i].gameObject.SetActive(true);
		}
        for (int i = 0; i < ClearObject.Length; ++i)
        {
            ClearObject[i].SetActive(false);
        }
        if (Book2Mesh != null)
        {
            for (int i = 0; i < Book2Mesh.Length; ++i)
            {
                Book2Mesh[i].gameObject.SetActive(false);
            }
        }
        if (None2Mesh != null)
        {
            for (int i = 0; i < None2Mesh.Length; ++i)
            {
                None2Mesh[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Takes the first entry whose index matches in each list. When nothing matches, that mesh set
    /// keeps its current texture. The main and emission maps get the same image. Renderer.materials
    /// hands out per-renderer material instances, so other icons are not changed.
    /// </summary>
    public void ChangeImage(int index, List<IndexTex> d_tex, List<IndexTex> none_tex)
    {
        IndexTex Texture = null;
        IndexTex NoneTexture = null;
        for (int i = 0; i < d_tex.Count; ++i){
            if (d_tex[i].index == index)
            {
                Texture = d_tex[i];
                break;
            }
        }
        for (int i = 0; i < none_tex.Count; ++i)
        {
            if (none_tex[i].index == index)
            {
                NoneTexture = none_tex[i];
                break;
            }
        }

        if (Texture != null)
        {
            for (int i = 0; i < BookMesh.Length; ++i)
            {
                BookMesh[i].materials[0].SetTexture(Define.Shader_MainTex, Texture.tex);
                BookMesh[i].materials[0].SetTexture(Define.Shader_EmissionMap, Texture.tex);
            }
        }

		if (NoneTexture != null) {
			for(int i=0; i<NoneMesh.Length; ++i){
				NoneMesh[i].materials[0].SetTexture(Define.Shader_MainTex, NoneTexture.tex);
				NoneMesh[i].materials[0].SetTexture(Define.Shader_EmissionMap, NoneTexture.tex);
			}
		}
    }
    /// <summary>
    /// Runs the same lookup twice: index1 feeds BookMesh and NoneMesh, index2 feeds Book2Mesh and
    /// None2Mesh. The second set is touched only when a matching texture exists; e.g. indices 34
    /// and 35 texture both halves.
    /// </summary>
    public void ChangeImage(int index1, int index2, List<IndexTex> d_tex, List<IndexTex> none_tex)
    {
        IndexTex Texture = null;
        IndexTex Texture2 = null;
        IndexTex NoneTexture = null;
        IndexTex NoneTexture2 = null;
        for (int i = 0; i < d_tex.Count; ++i)
        {
            if (d_tex[i].index == index1)
            {
                Texture = d_tex[i];
                break;
            }
        }

        for (int i = 0; i < d_tex.Count; ++i)
        {
            if (d_tex[i].index == index2)
            {
                Texture2 = d_tex[i];
                break;
            }
        }
        for (int i = 0; i < none_tex.Count; ++i)
        {
            if (none_tex[i].index == index1)
            {
                NoneTexture = none_tex[i];
                break;
            }
        }
        for (int i = 0; i < none_tex.Count; ++i)
        {
            if (none_tex[i].index == index2)
            {
                NoneTexture2 = none_tex[i];
                break;
            }
        }

        if (Texture != null)
        {
            for (int i = 0; i < BookMesh.Length; ++i)
            {
                BookMesh[i].materials[0].SetTexture(Define.Shader_MainTex, Texture.tex);
                BookMesh[i].materials[0].SetTexture(Define.Shader_EmissionMap, Texture.tex);
            }
        }

        if (NoneTexture != null)
        {
            for (int i = 0; i < NoneMesh.Length; ++i)
            {
                NoneMesh[i].materials[0].SetTexture(Define.Shader_MainTex, NoneTexture.tex);
                NoneMesh[i].materials[0].SetTexture(Define.Shader_EmissionMap, NoneTexture.tex);
            }
        }

        if (Texture2 != null)
        {
            for (int i = 0; i < Book2Mesh.Length; ++i)
            {
                Book2Mesh[i].materials[0].SetTexture(Define.Shader_MainTex, Texture2.tex);
                Book2Mesh[i].materials[0].SetTexture(Define.Shader_EmissionMap, Texture2.tex);
            }
        }

        if (NoneTexture2 != null)
        {
            for (int i = 0; i < None2Mesh.Length; ++i)
            {
                None2Mesh[i].materials[0].SetTexture(Define.Shader_MainTex, NoneTexture2.tex);
                None2Mesh[i].materials[0].SetTexture(Define.Shader_EmissionMap, NoneTexture2.tex);
            }
        }


    }

    [Button("EnterScale", "選択")]
    public int enter;

    /// <summary>
    /// Starts from the current scale, so an interrupted tween does not jump. It swells to
    /// Book_Size+0.1 over 0.15s, then settles to Book_Size over 0.15s; with the default 1.6 that is
    /// 1.6, 1.7, 1.6.
    /// </summary>
    public void EnterScale()
    {
        float from = CubeScale.Get();
        CubeScale.Set(0, cInter.eInter.eAdd, from, Book_Size + 0.1f, 0.15f);
        CubeScale.Set(1, cInter.eInter.eSub, Book_Size, 0.15f);
        CubeScale.ReStart();
    }

    [Button("CanselScale", "キャンセル")]
    public int cansel;

    /// <summary>
    /// Dips instead of swelling: the default 1.6 goes to 1.4 and back, with the same 0.15s timings.
    /// </summary>
    public void CanselScale()
    {
        float from = CubeScale.Get();
        CubeScale.Set(0, cInter.eInter.eAdd, from, Book_Size - 0.2f, 0.15f);
        CubeScale.Set(1, cInter.eInter.eSub, Book_Size, 0.15f);
        CubeScale.ReStart();
    }

    [Button("Show", "出現")]
    public int show;

    /// <summary>
    /// Entry pop: from the current value (0 after Init) up to Book_Size+0.2 over 0.8s, then down to
    /// Book_Size over 0.2s.
    /// </summary>
    public void Show()
    {
        float from = CubeScale.Get();
        CubeScale.Set(0, cInter.eInter.eAdd, from, Book_Size + 0.2f, 0.8f);
        CubeScale.Set(1, cInter.eInter.eSub, Book_Size, 0.2f);
        CubeScale.ReStart();
    }

    [Button("Hide", "消去")]
    public int hide;

    /// <summary>
    /// Brief swell to Book_Size+0.2 over 0.2s, then a shrink to 0 over 0.4s. The icon ends
    /// invisible but its objects stay active.
    /// </summary>
    public void Hide()
    {
        float from = CubeScale.Get();
        CubeScale.Set(0, cInter.eInter.eAdd, from, Book_Size + 0.2f, 0.2f);
        CubeScale.Set(1, cInter.eInter.eSub, 0f, 0.4f);
        CubeScale.ReStart();
    }

    /// <summary>
    /// Reads save data through Mgr, so the manager must be set first. Scale is forced to zero both
    /// in the tween and on the objects, so the icon stays hidden until Show. The story index stored
    /// here decides the open or closed state and is what BookSelect later checks.
    /// </summary>
    public void Init(Define.eStory index){
        StoryIndex = index;
        CubeScale.Set(0, 0f);
        CubeScale.Set(1, 0f);
        CubeScale.SetEnd();
        for (int i = 0; i < ScaleObject.Length; ++i)
        {
            ScaleObject[i].transform.localScale = Vector3.zero;
        }

        if (Mgr.mSaveData.IsOpenStory(StoryIndex))
        {
            OpenBook(Mgr.mSaveData.IsClearStory(StoryIndex));
        }else
            CloseBook();
    }

}
