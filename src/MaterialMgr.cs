/*
 * Caches asset bundles, textures and runtime materials in one scene-wide singleton so other code
 * can look them up by name. Bundles enter AssetBundleList through AddAssetBundle. LoadTex searches
 * those bundles for a matching texture entry, loads it once and keeps it in LoadTexList. Awake
 * builds one template material per shader in BaseShader. Create_Lux_StandardSpecular and
 * Create_Standard clone templates 0 and 1, set their blend, culling and surface values, and store
 * the result in OrgMatList, where GetMaterial finds it by exact name. Every lookup is a linear
 * scan that returns the first match.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialMgr : SingletonMonoBehaviour<MaterialMgr>
{
	/// <summary>
	/// Four blend setups used by SetupMaterial; each value maps to one case of its switch.
	/// </summary>
	public enum StanderdBlendMode
	{
		Opaque,
		Cutout,
		Fade,
		Transparent
	}

	/// <summary>
	/// Blend setups for SetupLuxMaterial. The Opaque-prefixed values reuse the blend state of
	/// Opaque, Cutout, Fade or Transparent but give the material its own fixed render queue (500,
	/// 600, 1900 or 2010).
	/// </summary>
	public enum Lux_BlendMode
	{
		Opaque,
		Cutout,
		Fade,
		Transparent,
		OpaqueCutout,
		OpaqueFade,
		OpaqueTransparent,
		Opaque2010,
		OpaqueStencil
	}
	/// <summary>
	/// Mapped one-to-one onto UnityEngine.Rendering.CullMode by the culling overload of
	/// SetupLuxMaterial.
	/// </summary>
	public enum LuxCullingMode
	{
		Off,
		Front,
		Back,	
	}
	
	/// <summary>
	/// Shaders set in the Inspector. CreateBaseMat turns each into a template appended to
	/// BaseMaterial, so as long as BaseMaterial starts empty, shader 0 becomes the Lux template and
	/// shader 1 the Standard template used by the Create_ methods.
	/// </summary>
	public List<Shader> BaseShader = new List<Shader>();
	public List<Material> BaseMaterial = new List<Material>();

	public List<Material> OrgMatList = new List<Material>();
	/// <summary>
	/// Bundles held for texture lookup, matched by AssetBundle.name; LoadTex scans them in list
	/// order.
	/// </summary>
	public List<AssetBundle> AssetBundleList = new List<AssetBundle>();
	/// <summary>
	/// Textures loaded by LoadTex, renamed to the lower-cased request name so that repeated
	/// requests hit this cache.
	/// </summary>
	public List<Texture2D> LoadTexList = new List<Texture2D>();
	/// <summary>
	/// Adds each name in order through the single-name overload; names the loader cannot supply are
	/// skipped without notice.
	/// </summary>
	public void AddAssetBundle(List<string> asset_name_list)
	{
		for(int i=0;i<asset_name_list.Count;i++)
		{
			AddAssetBundle(asset_name_list[i]);	
		}
	}
	/// <summary>
	/// Returns the held bundle whose name matches exactly. Otherwise it asks the game loader for
	/// the lower-cased name and keeps the result. A null from the loader is returned but not
	/// stored, so a later call will try the loader again.
	/// </summary>
	public AssetBundle AddAssetBundle(string asset_name)
	{
		for(int i=0;i<AssetBundleList.Count;i++)
		{
			if(AssetBundleList[i].name.CompareTo(asset_name)==0)
			{
				return AssetBundleList[i];
			}
		}
				
		AssetBundle ret;
		ret = cGameMgr.Instance.Loader.GetAssetBundle(asset_name.ToLower());
			
		if(ret!=null)
		{
			AssetBundleList.Add(ret);
		}
		return ret;
	}
	/// <summary>
	/// Merges already-loaded bundles, skipping any whose name is already in the list. Duplicates
	/// within asset_list are also skipped, because each added bundle is checked against by the
	/// later iterations.
	/// </summary>
	public void AddAssetBundle(List<AssetBundle> asset_list)
	{
		for(int i=0;i<asset_list.Count;i++)
		{
			bool found = false;
			for(int j=0;j<AssetBundleList.Count;j++)
			{
				if(AssetBundleList[j].name.CompareTo(asset_list[i].name)==0)
				{
					found = true;
					break;
				}
			}
			if(!found)
			{
				AssetBundleList.Add(asset_list[i]);
			}
		}
	}
	
	
	/// <summary>
	/// Unity's Unload(true) also destroys assets already loaded from each bundle, so objects taken
	/// from these bundles become invalid along with the list.
	/// </summary>
	public void RemoveAssetBundle()
	{
		for(int i=0;i<AssetBundleList.Count;i++)
		{
			AssetBundleList[i].Unload(true);
			AssetBundleList[i] = null;
		}
		AssetBundleList.Clear();
	}
	/// <summary>
	/// Removes each named bundle in turn; names not in the list are ignored.
	/// </summary>
	public void RemoveAssetBundle(List<string> asset_name_list)
	{
		for(int i=0;i<asset_name_list.Count;i++)
		{
			RemoveAssetBundle(asset_name_list[i]);	
		}
	}
	/// <summary>
	/// Unloads and drops only the first bundle whose name matches exactly. The immediate return
	/// keeps RemoveAt from shifting elements under the running loop index.
	/// </summary>
	public void RemoveAssetBundle(string asset_name)
	{
		for(int i=0;i<AssetBundleList.Count;i++)
		{
			if(AssetBundleList[i].name.CompareTo(asset_name)==0)
			{
				AssetBundleList[i].Unload(true);
				AssetBundleList[i] = null;
				AssetBundleList.RemoveAt(i);
				return;
			}
		}
	}
	//textureを読み込む
	public Texture2D LoadTex(string tex_name,FilterMode fil = FilterMode.Bilinear)
	{
		//探す
		tex_name = tex_name.ToLower();
		// The name is lower-cased before both the cache check and the bundle search, so callers
		// may pass any case. The filter mode only applies on the first load; a cache hit returns
		// the texture as it was first created.
		for(int i=0;i<LoadTexList.Count;i++)
		{
			if(LoadTexList[i].name.CompareTo(tex_name)==0)
			{
				return LoadTexList[i];
			}
		}

		//なかったら読み込み
		
		for(int i=0;i<AssetBundleList.Count;i++)
		{
			// On a cache miss each bundle is scanned in list order. An entry matches when its path
			// contains "/name.bytes", e.g. "assets/tex/face.bytes" for "face", and the game loader
			// builds the texture from that bundle with the requested filter.
			string[] asset_names = AssetBundleList[i].GetAllAssetNames();
			for(int j=0;j<asset_names.Length;j++)
			{
				if(asset_names[j].Contains("/"+tex_name+".bytes"))
				{				
					Texture2D loadTex = cGameMgr.Instance.Loader.LoadTex(AssetBundleList[i],tex_name,fil);
					// A null result does not end the search; later entries and bundles are still
					// tried.
					if(loadTex!=null)
					{
						loadTex.name = tex_name;
						LoadTexList.Add(loadTex);
						return loadTex;
					}
				}	
				
			}	
		}
		// Reached only when no bundle yields a texture. Null is returned and nothing is cached, so
		// the next call searches again.
		Debug.LogError("LoadTex!! "+tex_name);					
		return null;
	}
	/// <summary>
	/// Destroys every cached texture immediately; any references held elsewhere become destroyed
	/// objects.
	/// </summary>
	public void RemoveTex()
	{
		for(int i=0;i<LoadTexList.Count;i++)
		{
			Texture2D.DestroyImmediate(LoadTexList[i]);
			LoadTexList[i] = null;
		}
		LoadTexList.Clear();
	}
	/// <summary>
	/// Destroys only the first texture whose stored name matches exactly. Stored names are
	/// lower-case because LoadTex renames them.
	/// </summary>
	public void RemoveTex(string tex_name)
	{
		for(int i=0;i<LoadTexList.Count;i++)
		{
			if(LoadTexList[i].name.CompareTo(tex_name)==0)
			{
				Texture2D.DestroyImmediate(LoadTexList[i]);
				LoadTexList[i] = null;
				LoadTexList.RemoveAt(i);
				return;
			}
		}
	}
	//nullを消す
	public void TexNullRemove()
	{
		//探して消す
		for(int i=0;i<LoadTexList.Count;i++)
		{
			// Unity's overloaded == also treats destroyed textures as null. The i-- keeps the
			// index on the element that shifted into the removed slot, so with [A, null, null, B]
			// both nulls are removed rather than every other one.
			if(LoadTexList[i]==null)
			{
				LoadTexList.RemoveAt(i);
				i--;
			}
		}
	}	

	/// <summary>
	/// Templates are built in Awake, so they exist before any Start method asks for a new material.
	/// </summary>
	void Awake()
	{
		CreateBaseMat();
	}

	//初期化したMatを作成
	public void CreateBaseMat()
	{
		// Appends one new material per shader. Calling it again appends a second set, and the
		// first set stays at indexes 0 and 1.
		for(int i=0;i<BaseShader.Count;i++)
		{
			Material create_mat;
			create_mat = new Material(BaseShader[i]);
			create_mat.hideFlags = HideFlags.None;
			BaseMaterial.Add(create_mat);
		}
	}
	
	/// <summary>
	/// Returns the first material in OrgMatList whose name matches exactly, or null. If two
	/// materials share a name, the later one is never returned here.
	/// </summary>
	public Material GetMaterial(string mat_name)
	{
		//探して渡す
		for(int i=0;i<OrgMatList.Count;i++)
		{
			if(OrgMatList[i].name.CompareTo(mat_name)==0)
			{
				return OrgMatList[i];
			}
		}
		return null;
	}


	
	
	//新しいMapを作成
	public void Create_Lux_StandardSpecular(string mat_name,Lux_BlendMode mode,LuxCullingMode cull,Texture main_tex,Color main_color,Texture emission_tex,Color emission_color,float smoothess,Texture norm_map)	
	{
		//作って
		Material create_mat;
		// Clones template 0, so its shader and default values carry over while the template itself
		// stays untouched. Blend mode and culling are applied before the textures and colours, and
		// then the material is registered under mat_name.
		create_mat = Material.Instantiate(BaseMaterial[0]);
		create_mat.name = mat_name;

		SetupLuxMaterial(create_mat,mode);
		SetupLuxMaterial(create_mat,cull);
		
		//色情報入れて
		create_mat.SetTexture(Define.Shader_MainTex,main_tex);
		create_mat.SetColor(Define.Shader_Color,main_color);
		
		create_mat.SetTexture(Define.Shader_EmissionMap,emission_tex);
		create_mat.SetColor(Define.Shader_EmissionColor,emission_color);

		// smoothess goes to the property named by Define.Shader_Glossiness, and norm_map goes to
		// the bump-map property.
		create_mat.SetFloat(Define.Shader_Glossiness,smoothess);

		create_mat.SetTexture(Define.Shader_BumpMap,norm_map);
		//リストに登録して
		OrgMatList.Add(create_mat);
	}
	//ブレンドモードセット
	public void SetupLuxMaterial(Material material, LuxCullingMode cull) {
		// Stores the CullMode value as a float, because shader cull properties are float
		// properties (Off is 0, Front 1, Back 2).
		switch (cull) {
			case LuxCullingMode.Back:
				material.SetFloat(Define.Shader_Cull, (float)UnityEngine.Rendering.CullMode.Back);
				break;
			case LuxCullingMode.Front:
				material.SetFloat(Define.Shader_Cull, (float)UnityEngine.Rendering.CullMode.Front);
				break;
			case LuxCullingMode.Off:
				material.SetFloat(Define.Shader_Cull, (float)UnityEngine.Rendering.CullMode.Off);
				break;
		}
	}
	
	//ブレンドモードセット
	void SetupLuxMaterial(Material material, Lux_BlendMode blendMode)
	{
		// Each case writes the same set of state: the RenderType tag, the source and destination
		// blend factors, depth write, all three alpha keywords and the render queue. Switching a
		// material between modes therefore leaves nothing behind from the previous mode. A
		// renderQueue of -1 tells Unity to use the shader's own queue.
		switch (blendMode) 
		{
		case Lux_BlendMode.Opaque:
			material.SetOverrideTag("RenderType", "");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt(Define.Shader_ZWrite, 1);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = -1;
			break;
		// Cutout blend state with alpha testing on, but drawn at queue 500, far ahead of Unity's
		// Geometry queue of 2000.
		case Lux_BlendMode.OpaqueCutout:
			material.SetOverrideTag("RenderType", "TransparentCutout");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt(Define.Shader_ZWrite, 1);
			material.EnableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 500;
			break;
		// The source is weighted by its alpha against one minus alpha, e.g. alpha 0.25 gives
		// 0.25·src + 0.75·dst. Depth write is off, as in every blended mode.
		case Lux_BlendMode.OpaqueFade:
			material.SetOverrideTag("RenderType", "Transparent");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			material.SetInt(Define.Shader_ZWrite, 0);
			material.DisableKeyword("_ALPHATEST_ON");
			material.EnableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 600;
			break;
		// The source factor is One, so colours are expected to be premultiplied by alpha, which
		// the _ALPHAPREMULTIPLY_ON keyword turns on in the shader.
		case Lux_BlendMode.OpaqueTransparent:
			material.SetOverrideTag("RenderType", "Transparent");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			material.SetInt(Define.Shader_ZWrite, 0);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 600;
			break;
		// Opaque blend state at queue 1900, just before the Geometry queue.
		case Lux_BlendMode.OpaqueStencil:
			material.SetOverrideTag("RenderType", "");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt(Define.Shader_ZWrite, 1);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 1900;
			break;
		// Opaque blend state at queue 2010, just after the Geometry queue of 2000.
		case Lux_BlendMode.Opaque2010:
			material.SetOverrideTag("RenderType", "");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt(Define.Shader_ZWrite, 1);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 2010;
			break;
		// Alpha-tested at 2450, Unity's AlphaTest queue.
		case Lux_BlendMode.Cutout:
			material.SetOverrideTag("RenderType", "TransparentCutout");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt(Define.Shader_ZWrite, 1);
			material.EnableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 2450;
			break;
		// The Lux Fade and Transparent modes use 3000, Unity's Transparent queue; SetupMaterial
		// uses 3001 for the same two modes.
		case Lux_BlendMode.Fade:
			material.SetOverrideTag("RenderType", "Transparent");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			material.SetInt(Define.Shader_ZWrite, 0);
			material.DisableKeyword("_ALPHATEST_ON");
			material.EnableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 3000;
			break;
		case Lux_BlendMode.Transparent:
			material.SetOverrideTag("RenderType", "Transparent");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			material.SetInt(Define.Shader_ZWrite, 0);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 3000;
			break;
		}
	}

	//新しいMapを作成
	public void Create_Standard(string mat_name,StanderdBlendMode mode,Texture main_tex,Color main_color,Texture emission_tex,Color emission_color)	
	{
		//作って
		Material create_mat;
		// Same steps as Create_Lux_StandardSpecular, but from template 1 and without culling,
		// smoothness or normal map.
		create_mat = Material.Instantiate(BaseMaterial[1]);
		create_mat.name = mat_name;

		SetupMaterial(create_mat,mode);
		
		//色情報入れて
		create_mat.SetTexture(Define.Shader_MainTex,main_tex);
		create_mat.SetColor(Define.Shader_Color,main_color);
		
		create_mat.SetTexture(Define.Shader_EmissionMap,emission_tex);
		create_mat.SetColor(Define.Shader_EmissionColor,emission_color);
		
		//リストに登録して
		OrgMatList.Add(create_mat);
	}
	//ブレンドモードセット
	public static void SetupMaterial(Material material, StanderdBlendMode blendMode)
	{
		// Static, so other code can reset any material's blend state without the singleton. As in
		// the Lux version, every case writes every blend-related setting.
		switch (blendMode) 
		{
		case StanderdBlendMode.Opaque:
			material.SetOverrideTag("RenderType", "");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt(Define.Shader_ZWrite, 1);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = -1;
			break;
		case StanderdBlendMode.Cutout:
			material.SetOverrideTag("RenderType", "TransparentCutout");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
			material.SetInt(Define.Shader_ZWrite, 1);
			material.EnableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 2450;
			break;
		case StanderdBlendMode.Fade:
			material.SetOverrideTag("RenderType", "Transparent");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			material.SetInt(Define.Shader_ZWrite, 0);
			material.DisableKeyword("_ALPHATEST_ON");
			material.EnableKeyword("_ALPHABLEND_ON");
			material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
			// Fade and Transparent sit at 3001, one place after the Transparent queue.
			material.renderQueue = 3001;
			break;
		case StanderdBlendMode.Transparent:
			material.SetOverrideTag("RenderType", "Transparent");
			material.SetInt(Define.Shader_SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
			material.SetInt(Define.Shader_DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			material.SetInt(Define.Shader_ZWrite, 0);
			material.DisableKeyword("_ALPHATEST_ON");
			material.DisableKeyword("_ALPHABLEND_ON");
			material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
			material.renderQueue = 3001;
			break;
		}
	}
	
	
	
	
	public void RemoveMat()
	{
	}
}
