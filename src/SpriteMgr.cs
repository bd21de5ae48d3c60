/*
 * Loads images stored as TextAssets in an asset bundle into textures, then builds one material per
 * texture from a base material and returns random picks from either list. Load has to finish
 * before CreateMat, because CreateMat only covers textures that are already in SpriteList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpriteMgr : ClassBase
{
	public string AssetPath;
	public List<Texture2D> SpriteList = new List<Texture2D>();
	public List<Material> MatList = new List<Material>();

	public IEnumerator Load( string asset_path )
	{
		// A non-empty list means an earlier load already filled it, so a second call does nothing.
		if(SpriteList.Count > 0)
		{
			yield break;
		}

		AssetPath = asset_path;
		// The managers sit in the RailMgr prefab, which cannot link the scene's cGameMgr, and no one sets Mgr.
		if(Mgr == null)
		{
			Mgr = cGameMgr.Instance;
		}
		yield return StartCoroutine( Mgr.Loader.LoadAsync( asset_path, LoadComp ) );
	}

	public void LoadComp( AssetBundleRequest load_data )
	{
		if(load_data == null)
		{
			Debug.LogError( "SpriteMgr LoadComp Err!!" );
			return;
		}
		for(int i = 0; i < load_data.allAssets.Length; i++)
		{
			TextAsset img_data = load_data.allAssets[i] as TextAsset;
			if(img_data != null)
			{
				// The 1x1 size is only a placeholder, because LoadImage resizes the texture to the
				// decoded image.
				Texture2D tex = new Texture2D( 1, 1 );
				tex.LoadImage( img_data.bytes );
				tex.filterMode = FilterMode.Bilinear;
				SpriteList.Add( tex );
			}
			else
			{
				Debug.LogError( "LoadErr!!" + load_data.allAssets[i].name );
			}
		}
	}

	public void CreateMat( Material base_mat )
	{
		for(int i=0;i<SpriteList.Count;i++)
		{
			Material mat = GameObject.Instantiate( base_mat );
			mat.SetTexture(Define.Shader_MainTex, SpriteList[i]);
			MatList.Add( mat );
		}
	}

	public Texture2D GetRandTex()
	{
		// The integer Random.Range leaves out its upper bound, so the index runs from 0 to
		// Count-1. Call it only after loading, or there is no entry to return.
		return SpriteList[ Random.Range( 0, SpriteList.Count ) ];
	}

	public Material GetRandMat()
	{
		return MatList[ Random.Range( 0, MatList.Count ) ];
	}
}
