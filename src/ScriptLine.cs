using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The runtime of one comic script (Prefab/ScriptPage, made by ComicMgr.ReadComic): the page object
/// that holds the script's panels (Koma) and the state ScriptEngine keeps while it runs the commands.
/// The page can be panned (eye) and zoomed; the panels are children of the page.
/// </summary>
public class ScriptLine : MonoBehaviour {

	public ComicScript	sc;
	public ComicMgr		parent;

	public bool			IsStart;
	public bool			IsEnd;
	public bool			IsSkip;				// the Start key may jump to the next skip point (72)

	public int			PutScliptNo;		// index of the command being run

	// Wait state of the current command; ScriptEngine.Inq clears it when the line advances.
	public float		WaitTime;
	public bool			WaitSkipFlg;
	public bool			PlaySEFlg;
	public AudioPlayer	ChkAudioPlayer;
	public ScriptLine	EndWaitScript;
	public int			Play_FVT = -1;

	public float		mTimeLine;			// realtimeSinceStartup when the timeline (109) started

	cInter3D			EyePos = new cInter3D();
	cInter				Zoom = new cInter();
	// Koma keeps its position ease to itself; these follow it in step so ChkKomaAnime can see it.
	List<cInter>		KomaMove = new List<cInter>();

//=========================================================================================
	/// <summary>
	/// Starts the script from its first command with a clean wait state and the page at rest.
	/// </summary>
	public void StartScript() {
		IsStart = true;
		IsEnd = false;
		IsSkip = false;
		PutScliptNo = 0;
		WaitTime = 0f;
		WaitSkipFlg = false;
		PlaySEFlg = false;
		ChkAudioPlayer = null;
		EndWaitScript = null;
		Play_FVT = -1;
		mTimeLine = Time.realtimeSinceStartup;

		EyePos.Set(Vector3.zero);
		Zoom.Set(1f);
		UpdatePage();
		gameObject.SetActive(true);
	}

	public void End() {
		IsEnd = true;
	}

	/// <summary>
	/// Eases the page's eye and zoom and the panels.
	/// </summary>
	public void UpdateScript(float t) {
		if (!EyePos.IsStop() || !Zoom.IsStop()) {
			EyePos.UpDate(t);
			Zoom.UpDate(t);
			UpdatePage();
		}
		if (sc == null) {
			return;
		}
		sc.UpdateScript(t);
		// Same rule as ComicScript.UpdateScript: only panels that are shown advance.
		for (int i = 0; i < sc.KomaList.Count && i < KomaMove.Count; i++) {
			if (sc.KomaList[i].gameObject.activeInHierarchy) {
				KomaMove[i].UpDate(t);
			}
		}
	}

	/// <summary>
	/// Makes sc.KomaCnt panels from the ComicKoma template under this page, hidden until SetComic.
	/// </summary>
	public void CreateComic(ComicMgr p) {
		parent = p;
		DestroyComic();
		for (int i = 0; i < sc.KomaCnt; i++) {
			GameObject	obj = GameObject.Instantiate(parent.KomaPrefab);
			obj.name = "koma" + i;
			obj.transform.parent = this.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(false);
			Koma	k = obj.GetComponent<Koma>();
			k.Index = i;
			sc.KomaList.Add(k);
			KomaMove.Add(new cInter());
		}
	}

	public void DestroyComic() {
		if (sc != null) {
			for (int i = 0; i < sc.KomaList.Count; i++) {
				if (sc.KomaList[i] == null) {
					continue;
				}
				// Only a panel's own copy is released; sprite textures are shared through ComicMgr.
				if (sc.KomaList[i].IsTexCopy) {
					sc.KomaList[i].Release();
				}
				GameObject.Destroy(sc.KomaList[i].gameObject);
			}
			sc.KomaList.Clear();
		}
		KomaMove.Clear();
	}

	/// <summary>
	/// Shows the script's image in a panel (at the page origin, scale 1, alpha 0).
	/// </summary>
	public void SetComic(int koma, int image) {
		Koma	k = GetKoma(koma);
		if (k == null) {
			return;
		}
		Texture	tex = null;
		if (image >= 0 && image < sc.SpriteList.Count && sc.SpriteList[image] != null) {
			tex = sc.SpriteList[image].texture;
		}
		ReleaseTexCopy(k);
		k.Set(tex);
		KomaMove[koma].Set(0f);
	}

	public void SetComicPos(int koma, float x, float y, float t, cInter.eInter inter) {
		Koma	k = GetKoma(koma);
		if (k == null) {
			return;
		}
		k.SetPos(x, y, t, inter);
		KomaMove[koma].Set(cInter.eInter.eFlat, 0f, 1f, t);
	}

	public void SetComicAlpha(int koma, float from, float to, float t, cInter.eInter inter) {
		Koma	k = GetKoma(koma);
		if (k != null) {
			k.SetAlpha(from, to, t, inter);
		}
	}

	public void SetComicScale(int koma, float sx, float sy, float t, cInter.eInter inter) {
		Koma	k = GetKoma(koma);
		if (k != null) {
			k.SetScale(sx, sy, t, inter);
		}
	}

	public void SetComicShake(int koma, bool on) {
		Koma	k = GetKoma(koma);
		if (k != null) {
			k.SetShake(on);
		}
	}

	/// <summary>
	/// True once the panel's moves, fades and scaling have all ended (a hidden or missing panel has
	/// nothing to wait for).
	/// </summary>
	public bool ChkKomaAnime(int koma) {
		Koma	k = GetKoma(koma);
		if (k == null || !k.gameObject.activeInHierarchy) {
			return true;
		}
		return k.Alpha.IsStop() && k.Scale_x.IsStop() && k.Scale_y.IsStop() && KomaMove[koma].IsStop();
	}

	public void HideAllComic() {
		if (sc == null) {
			return;
		}
		for (int i = 0; i < sc.KomaList.Count; i++) {
			sc.KomaList[i].SetShake(false);
			sc.KomaList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the live 3D scene (the main camera's final texture) in a panel; w and h above 0 give the
	/// panel's size in pixels, otherwise it keeps the texture's size.
	/// </summary>
	public void SetSceneTx(int koma, float w, float h) {
		Koma	k = GetKoma(koma);
		if (k == null) {
			return;
		}
		ReleaseTexCopy(k);
		k.Set(parent.Mgr.GetSceneTex());
		KomaMove[koma].Set(0f);
		if (w > 0f && h > 0f) {
			k.Tex.width = (int)w;
			k.Tex.height = (int)h;
		}
	}

	/// <summary>
	/// Freezes the scene in a panel: the panel keeps a copy of the current frame (Koma.TexCopy).
	/// A panel that does not show the scene yet is given it first.
	/// </summary>
	public void SetSceneTx(int koma) {
		Koma	k = GetKoma(koma);
		if (k == null) {
			return;
		}
		if (!(k.Tex.mainTexture is RenderTexture)) {
			SetSceneTx(koma, -1f, -1f);
		}
		k.TexCopy(parent);
	}

	/// <summary>
	/// Pans the page so that pos (page coordinates) comes to the centre.
	/// </summary>
	public void SetEyePos(Vector3 pos, float t, cInter.eInter inter) {
		EyePos.Set(inter, pos, t);
		UpdatePage();
	}

	public void SetZoom(float z, float t, cInter.eInter inter) {
		Zoom.Set(inter, z, t);
		UpdatePage();
	}

//=========================================================================================
	private Koma GetKoma(int koma) {
		if (sc == null || koma < 0 || koma >= sc.KomaList.Count || koma >= KomaMove.Count || sc.KomaList[koma] == null) {
			Debug.LogError(name + " Koma Null!! " + koma);
			return null;
		}
		return sc.KomaList[koma];
	}

	/// <summary>
	/// A panel that showed a frozen copy drops it (and the NoAlpha shader) before it shows
	/// something else, so a later TexCopy never destroys a shared texture.
	/// </summary>
	private void ReleaseTexCopy(Koma k) {
		if (!k.IsTexCopy) {
			return;
		}
		DestroyImmediate(k.Tex.mainTexture);
		k.Tex.mainTexture = null;
		k.Tex.shader = parent.KomaPrefab.GetComponent<Koma>().Tex.shader;
		k.IsTexCopy = false;
	}

	private void UpdatePage() {
		float	z = Zoom.Get();
		transform.localScale = new Vector3(z, z, 1f);
		transform.localPosition = -EyePos.Get() * z;
	}
}
