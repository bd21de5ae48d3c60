/*
 * Loads audio, text, raw bytes, textures and sprites from asset bundles, falling back to loose
 * files under Mgr.DataPath when a bundle or an asset is absent. GetAssetBundle keeps a name-keyed
 * cache of opened bundles in mAssetBundleList, and the string-named loaders each run Init, fetch
 * the bundle into LoadBundle, read one asset and then Unload(false), so the loaded objects survive
 * while the bundle is released. The overloads taking an AssetBundle leave the bundle open for the
 * caller. LoadAsync opens a bundle asynchronously, adds it to the cache and hands every asset to a
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// アセットバンドル読み込みクラス
/// </summary>
[ExecuteInEditMode()]
public class cAssetLoader : ClassBase
{
	/// <summary>
	/// Bundle used by the string-named loaders; it is released before each of them returns, except
	/// on a few early exits.
	/// </summary>
	public AssetBundle LoadBundle;
	/// <summary>
	/// True while a string-named load is running, so Init can log when a new load starts before the
	/// previous one finished.
	/// </summary>
	public bool IsLoad;
	
	/// <summary>
	/// Opened bundles, matched by name in GetAssetBundle; entries whose bundle has since been
	/// unloaded compare equal to null and are purged during later scans.
	/// </summary>
	public List<AssetBundle> mAssetBundleList = new List<AssetBundle>();

	
    /// <summary>
    /// 初期化
    /// </summary>
    private void Init()
	{
		// Reaching here with IsLoad set means an earlier load did not finish; it is only logged
		// and the load goes on.
		if(IsLoad)
		{
			Debug.LogError("IsLoad!");
		}

		// A bundle left open by an earlier load is unloaded with true, which also destroys the
		// objects that were loaded from it.
		if(LoadBundle != null)
		{
			LoadBundle.Unload(true);
		}
		LoadBundle = null;
	}
	
	/// <summary>
	/// BGM読み込み
	/// </summary>
	public void LoadBGM(string name, BGM bgm)
	{
		Init();
		
		IsLoad = true;

        // The bundle name gets a "bgm/" prefix, so name "title" opens DataPath + "bgm/title.den".
        LoadBundle = GetAssetBundle("bgm/" + name);
		if (LoadBundle == null) { 
			Debug.LogError ("LoadBGM" + name + "Null!!");
			IsLoad = false;
			return; 
		}
		string[] bundlenames = LoadBundle.GetAllAssetNames ();
		bool table_chk = false;
		for (int i = 0; i < bundlenames.Length; i++) {
			// Asset names are full paths, so a match must sit past index 0; "assets/bgm/main.ogg"
			// counts, but a name beginning with "main" does not.
			if(bundlenames[i].LastIndexOf("main")>0 || bundlenames[i].LastIndexOf("table")>0)
			{ table_chk = true; break; }
		}
		
		if (table_chk) {
			var table_asset = LoadBundle.LoadAsset ("table") as TextAsset;
			string[] spliter = { "\n", "\t" };
			// Splitting on newlines and tabs with empty entries removed flattens the table into
			// tokens 0 to 3 (title, start, loop and end times); "Opening\t1.5\t20.0\t60.0" gives
			// four tokens.
			var table = table_asset.text.Split (spliter, System.StringSplitOptions.RemoveEmptyEntries);

			bgm.sound_table = new SoundTable ();
			bgm.sound_table.Title = table [0];
			// Invariant culture keeps the decimal point as "." whatever the device locale is.
			bgm.sound_table.StartTime = float.Parse (table [1], CultureInfo.InvariantCulture);
			bgm.sound_table.LoopTime = float.Parse (table [2], CultureInfo.InvariantCulture);
			bgm.sound_table.EndTime = float.Parse (table [3], CultureInfo.InvariantCulture);

			// The table layout plays one "main" clip through the times; the other layout uses
			// separate "intro" and "loop" clips.
			bgm.loop = LoadBundle.LoadAsset ("main") as AudioClip;

		} else {
			bgm.intro = LoadBundle.LoadAsset ("intro") as AudioClip;
			bgm.loop  = LoadBundle.LoadAsset ("loop")  as AudioClip;
			if (bgm.intro == null && bgm.loop == null) {
				Debug.LogError ("LoadBGM Null!! " + name);
			}
		}
		
		// Unload(false) frees the bundle but keeps the clips and table assigned above.
		LoadBundle.Unload (false);
		IsLoad = false;
	}
	/// <summary>
	/// Works like the name-based overload but reads from a bundle the caller owns, so it neither
	/// calls Init nor unloads the bundle.
	/// </summary>
	public void LoadBGM(AssetBundle ab, BGM bgm)
	{
		if (ab == null) { 
			Debug.LogError ("LoadBGM " + name + "Null!!");
			return; 
		}
		string[] bundlenames = ab.GetAllAssetNames ();
		bool table_chk = false;
		for (int i = 0; i < bundlenames.Length; i++) {
			if(bundlenames[i].LastIndexOf("main")>0 || bundlenames[i].LastIndexOf("table")>0)
			{ table_chk = true; break; }
		}
		
		if (table_chk) {
			var table_asset = ab.LoadAsset ("table") as TextAsset;
			string[] spliter = { "\n", "\t" };
			var table = table_asset.text.Split (spliter, System.StringSplitOptions.RemoveEmptyEntries);
			
			bgm.sound_table = new SoundTable ();
			bgm.sound_table.Title = table [0];
			bgm.sound_table.StartTime = float.Parse (table [1], CultureInfo.InvariantCulture);
			bgm.sound_table.LoopTime = float.Parse (table [2], CultureInfo.InvariantCulture);
			bgm.sound_table.EndTime = float.Parse (table [3], CultureInfo.InvariantCulture);
			
			bgm.loop = ab.LoadAsset ("main") as AudioClip;
			
		} else {
			bgm.intro = ab.LoadAsset ("intro") as AudioClip;
			bgm.loop  = ab.LoadAsset ("loop")  as AudioClip;
			if (bgm.intro == null && bgm.loop == null) {
				Debug.LogError ("LoadBGM Null!! " + name);
			}
		}
	}

	public void LoadMoterSound(string asset_name, string tbl_name, string clip_name, MoterSound moter)
	{
		Init();
		
		IsLoad = true;
        LoadBundle = GetAssetBundle(asset_name);
		if (LoadBundle == null) { 
			IsLoad = false;
			return; 
		}

		// The table holds a count in token 0, then four tokens (title, start, loop, end) per clip.
		var table_asset = LoadBundle.LoadAsset (tbl_name) as TextAsset;
		if(table_asset != null) {
			string[] spliter = { "\n", "\t", "\n" }; 
			string[] table = table_asset.text.Split (spliter, System.StringSplitOptions.RemoveEmptyEntries);
			
			// With a count of 2 the table must hold at least 9 tokens; entry i reads tokens 1+i*4
			// to 4+i*4, so entry 1 uses tokens 5 to 8.
			int cnt = int.Parse (table [0]); 
			
			if (cnt > 0) {
				moter.moter_clip 	= new AudioClip[cnt];
				moter.moter_tbl 	= new SoundTable[cnt];
				for(int i=0; i<cnt ; i++)
				{
					// Clips are numbered with two digits, so clip_name "eng" loads "eng00",
					// "eng01" and so on; from 100 on, three digits are used.
					string clip_num_name = clip_name + i.ToString("D2");
					moter.moter_clip[i]   = LoadBundle.LoadAsset(clip_num_name) as AudioClip;
					moter.moter_tbl[i]    = new SoundTable();
					moter.moter_tbl[i].Title = table[1 +i*4];
					moter.moter_tbl[i].StartTime = float.Parse(table[2 +i*4], CultureInfo.InvariantCulture);
					moter.moter_tbl[i].LoopTime = float.Parse(table[3 +i*4], CultureInfo.InvariantCulture);
					moter.moter_tbl[i].EndTime = float.Parse(table[4 +i*4], CultureInfo.InvariantCulture);
				}
			}
		}
		else {
			Debug.LogError (tbl_name + "Null!!");
		}
		
		LoadBundle.Unload (false);
		IsLoad = false;
	}
	
	public AudioClip LoadAudioClip(AssetBundle ab, string file_name)
	{
		// When the bundle lacks the clip, a loose file under a folder named after the bundle is
		// tried instead.
		if (ab.Contains (file_name) != true) {
			Debug.LogError (ab.name + "/" + file_name + " None!! toDirectLoad ");
			return LoadAudioClip_Direct(ab.name, file_name);
		} else {
			return ab.LoadAsset (file_name) as AudioClip;
		}	
	}

	private AudioClip LoadAudioClip_Direct(string path, string file_name)
	{
		// The file at DataPath + bundle name + "/" + file_name + ".ogg" is read as raw 32-bit
		// float samples.
		var byte_data = LoadByte_Direct(Mgr.DataPath + path + "/" + file_name + ".ogg");
		if (byte_data == null) {
			return null;
		}
		var float_data = ConvertByteToFloat (byte_data);
		// The clip is created as 2-channel, 44100 Hz and non-streamed; the samples are interleaved,
		// so its length is half their count.
		var clip = AudioClip.Create(file_name, float_data.Length / 2, 2, 44100, false, false);
		
		if (clip != null) {
			clip.SetData (float_data, 0);
		} else {
			Debug.LogError(file_name + " NotCreate!!");
		}
		
		return clip;
	}
	
	/// <summary>
	/// Every 4 bytes become one float read big-endian; trailing bytes beyond a multiple of 4 are
	/// dropped, so 8002 bytes give 2000 floats, i.e. 1000 stereo frames.
	/// </summary>
	private float[] ConvertByteToFloat(byte[] array) {
		float[] floatArr = new float[array.Length / 4];
		for (int i = 0; i < floatArr.Length; i++) {
			// The bytes are reversed in place on little-endian hosts, so the caller's array is
			// changed.
			if (BitConverter.IsLittleEndian) Array.Reverse(array, i * 4, 4);
			floatArr[i] = BitConverter.ToSingle(array, i * 4);
		}
		return floatArr;
	}

	public string LoadString(string asset_name, string file_name)
	{
		Init();
		
		IsLoad = true;
		
        LoadBundle = GetAssetBundle(asset_name);
        if (LoadBundle == null){ 
			IsLoad = false; 
		
			// Without a bundle, the text comes from DataPath + asset_name + "/" + file_name +
			// ".txt".
			return LoadTextString_Direct(Mgr.DataPath + asset_name+"/" + file_name + ".txt");
		}
		
		TextAsset asset = null;
		UnityEngine.Object obj = LoadBundle.LoadAsset(file_name);
		if(obj != null)
		{
			asset = obj as TextAsset;
		}
		LoadBundle.Unload (false); 
		IsLoad = false;
		
		// An asset that exists but is not a TextAsset also yields null.
		if (asset == null) { return null; }
		
		return asset.text;
	}

	public TextAsset LoadTextAsset(string asset_name, string file_name)
	{
		Init();
		
		IsLoad = true;
		
        LoadBundle = GetAssetBundle(asset_name);
        if (LoadBundle == null){ 
			IsLoad = false; 
			
      		return null;
		}
		
		UnityEngine.Object obj = LoadBundle.LoadAsset(file_name);
		if(obj == null)
		{
			IsLoad = false;

			return null;
		}
		
		TextAsset asset = obj as TextAsset;

		LoadBundle.Unload(false);  
		IsLoad = false;
		
		return asset;
	}

	public TextAsset LoadTextAsset(AssetBundle ab, string file_name)
	{		
		if (ab == null){ 
			Debug.LogError("LoadTextAsset Err!!");
			return null; 
		}
		
		TextAsset asset = ab.LoadAsset(file_name) as TextAsset;
		if(asset == null || asset.bytes == null) {
			Debug.LogError(file_name + " Null!!"); 
		}
		return asset;	
	}

	public string LoadTextString_Direct(string path) {
		if (System.IO.File.Exists(path) != true) {
			Debug.LogError(path + " Err!!");
			return null;
		}
		
		return System.IO.File.ReadAllText(path);
	}

	/// <summary>
	/// direct_bin is appended to the loose-file path as it is, so it must contain any dot of the
	/// extension.
	/// </summary>
	public byte[] LoadByte(string asset_name, string file_name, string direct_bin)
	{
		Init();
		
		IsLoad = true;
		TextAsset asset = null;
        LoadBundle = GetAssetBundle(asset_name);
		
		// A missing bundle returns null with no loose-file fallback; only a missing asset inside
		// an existing bundle goes to the file.
		if (LoadBundle == null) {
			IsLoad = false;
			return null;
		}
		UnityEngine.Object obj = LoadBundle.LoadAsset(file_name); 
        if (obj != null)
        {
            asset = obj as TextAsset;
           
        }
        else
        {
           LoadBundle.Unload(false);
			IsLoad = false;

			return LoadByte_Direct( Mgr.DataPath+asset_name +"/" + file_name +direct_bin );
        }

        LoadBundle.Unload (false);
		IsLoad = false;

		
		if (asset == null) { return null; }
		return asset.bytes;
	}
	public byte[] LoadByte_Direct(string path) {
		if (System.IO.File.Exists(path) != true) {
			Debug.LogError(path + " Err!!");
			return null;
		}
		
		return System.IO.File.ReadAllBytes(path);
	}

	/// <summary>
	/// ステージ読み込み
	/// </summary>
	///	<remarks>
	///	<para>ステージファイルのオープン</para>
	///	<para>引数1	:asset_name		テーブル名</para>
	///	<para>引数2	:file_name		ステージファイル名	例：01</para>
	///	<para>戻り値	:string		読み込んだファイルの文字列</para>
	///	</remarks>
	public string OpenStage(string asset_name, string file_name)
	{
		// asset_name "stage" and file_name "01" open bundle "tbl/stage", falling back to DataPath
		// + "tbl/stage/01.txt".
		return LoadString("tbl/"+ asset_name, file_name);
	}

	/// <summary>
	/// Texture読み込み
	/// </summary>
	///	<remarks>
	///	<para>Textureファイルのオープン</para>
	///	<para>引数	:file_name		ファイル名</para>
	///	<para>戻り値	:Texture2D		ロードしたTexture2D</para>
	///	</remarks>
	public Texture2D LoadTex(AssetBundle ab, string file_name, FilterMode fil)
	{
		return LoadTex(LoadTextAsset(ab, file_name), fil);
	}
	public Texture2D LoadTex(string asset_name, string file_name, FilterMode fil)
	{
		// The 1x1 texture is a placeholder; LoadImage resizes it to the decoded image.
		Texture2D tex2d = new Texture2D (1, 1);
		
		var text_asset = LoadTextAsset (asset_name, file_name);
		// Image bytes are stored as a TextAsset in the bundle; when the bundle or the asset is
		// missing, a .png beside the data path is read instead.
		if (text_asset != null && text_asset.bytes != null) {
			tex2d.LoadImage(text_asset.bytes);
			tex2d.filterMode = fil;
		} else {
			// For Texture From Png
			var png_bytes =LoadByte_Direct(Mgr.DataPath + asset_name+"/" + file_name + ".png");
			if(png_bytes == null) { return null;}
			tex2d.LoadImage(png_bytes);
			tex2d.filterMode = fil;
		}
		
		return tex2d;
	}
	
	public Texture2D LoadTex(TextAsset t, FilterMode fil)
	{
		if (t == null || t.bytes == null)                {
			Debug.LogError("Err!!");
			return null;
		}
		
		Texture2D tex2d = new Texture2D (1, 1);
		
		tex2d.LoadImage(t.bytes);
		tex2d.filterMode = fil;
				
		return tex2d;
	}
	
	public Texture2D LoadTex(byte[] b, FilterMode fil)
	{
		if (b == null)                {
			return null;
		}
		
		Texture2D tex2d = new Texture2D (1, 1);
		
		tex2d.LoadImage(b);
		tex2d.filterMode = fil;
		
		return tex2d;
	}
	
	public Sprite LoadSprite_Direct(string path, string file_name, FilterMode fil)
	{
		var png_bytes = LoadByte_Direct(Mgr.DataPath + path + "/" + file_name + ".png");
		if(png_bytes == null) { return null;}

		return LoadSprite(png_bytes, fil);
	}
	/// <summary>
	/// Sprite読み込み
	/// </summary>
	///	<remarks>
	///	<para>Textureファイルのオープン</para>
	///	<para>引数	:file_name		ファイル名</para>
	///	<para>戻り値	:Sprite		ロードしたTexture2D変換したSprite</para>
	///	</remarks>
	public Sprite LoadSprite(AssetBundle ab, string file_name, FilterMode fil)
	{
		if (ab == null) {
			Debug.LogError(file_name + " AB Null!!"); 
			return null;
		}
		// A missing asset falls back to DataPath + bundle name + "/" + file_name + ".png".
		if (ab.Contains (file_name) != true) {
			Debug.LogError(ab.name + " in " + file_name + " None!! To DirectLoad"); 

			return LoadSprite_Direct(ab.name, file_name, fil);
		}
		TextAsset asset = null; 
		UnityEngine.Object obj =  ab.LoadAsset(file_name); 
		if(obj == null) { return null;}
		
		if (obj != null)
		{
			// An object that is not a TextAsset turns into null here, and the TextAsset overload
			// then logs and returns null.
			asset = obj as TextAsset;			
		}		
		
		return LoadSprite(asset, fil);
	}

	public Sprite LoadSprite(string asset_name, string file_name, FilterMode fil)
	{
		Texture2D tex2d = LoadTex (asset_name, file_name, fil);
		if (tex2d == null) { return null; }
		// The sprite covers the whole texture with its pivot at the centre.
		return Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));	
	}
	
	public Sprite LoadSprite(TextAsset t, FilterMode fil)
	{
		Texture2D tex2d = LoadTex (t, fil);
		if (tex2d == null) { return null; }
		return Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));	
	}
	
	public Sprite LoadSprite(byte[] b, FilterMode fil)
	{
		Texture2D tex2d = LoadTex (b, fil);
		return Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0.5f, 0.5f));	
	}
	
	/// <summary>
	/// 非同期ローディング
	/// </summary>
	/// <returns>The async.</returns>
	/// <param name="asset_name">Asset_name.</param>
	/// <param name="compfunc">Compfunc.</param>
	public IEnumerator LoadAsync( string asset_name, Action<AssetBundleRequest> compfunc)
	{		
		// The name is lowercased before building the path DataPath + name + ".den".
		asset_name = asset_name.ToLower();
		string path = Mgr.DataPath + asset_name + ".den";
		
		AssetBundleCreateRequest req = null;
		try{
			req = AssetBundle.LoadFromFileAsync(path);
		}catch(Exception e)
		{
			Debug.LogError(e.ToString());
		}
		yield return req;
		
		// When no bundle opened, a prefab at "ToAsset/" + name is instantiated under this object,
		// renamed without "(Clone)", deactivated and registered through Mgr.mDataMgr; the callback
		// then gets null either way.
		if (req.assetBundle == null) { 
			
			//	for Work Asset 
			Debug.LogError("No AssetBundle!! " + asset_name); 
			
			GameObject asset = null;
			try {
				asset = Mgr.CreateObject("ToAsset/"+ asset_name, transform);
            } catch (Exception e) {
                Debug.LogError(e.ToString());
            }
			if(asset != null) 
			{
				asset.name = asset.name.Replace("(Clone)", string.Empty);
				asset.SetActive(false);
				Mgr.mDataMgr.AddData(asset);
				Debug.LogError("Load From Prefab!!" + asset_name);
			}
			else{
				Debug.LogError("No Prefab!!" + asset_name);
			}
			compfunc(null);
			yield break; 
		}
		
		// The bundle joins the cache list, but it keeps its own name rather than being renamed to
		// asset_name as GetAssetBundle does.
		mAssetBundleList.Add(req.assetBundle);
		AssetBundleRequest load_data = req.assetBundle.LoadAllAssetsAsync();
		
		while (!load_data.isDone)
		{		
			// Set Loading UI
			Mgr.mLoadingBar.SetSub(load_data.progress, 0.1f);
			yield return null;
		}
		// The callback runs before Unload(false), so it can still read every asset in the request;
		// those objects stay valid afterwards.
		compfunc(load_data);
		
		req.assetBundle.Unload(false);
	}

	public AssetBundle GetAssetBundle(string asset_name)
	{
		for (int i=0; i<mAssetBundleList.Count; i++) {
			if(mAssetBundleList[i]==null)
			{
				mAssetBundleList.RemoveAt(i);
				// Removing an entry shifts the indices, so the scan restarts; -1 becomes 0 after
				// the loop increment.
				i=-1;			// need reset!
			}
			else if (mAssetBundleList [i] != null && mAssetBundleList [i].name == asset_name) {
				return mAssetBundleList [i];
			}
		}
		
		// The bundle is renamed to asset_name so later scans match it by the same key, whatever
		// name is stored in the file.
		var ab = AssetBundle.LoadFromFile(Mgr.DataPath + asset_name + ".den");
		if(ab != null){
			ab.name = asset_name;
			mAssetBundleList.Add(ab);
			Debug.Log ("AssetBundle:" + asset_name + ".den");
		}
		return ab;
	}
	
	
	public void UnloadAssetBundle(string asset_name)
	{
		for(int i=0; i<mAssetBundleList.Count; i++)
		{
			if(mAssetBundleList[i]==null)
			{
				mAssetBundleList.RemoveAt(i);
				i=-1;			// need reset!
			}
			else if(mAssetBundleList[i]!=null && mAssetBundleList[i].name==asset_name)
			{
				// Unload(true) also destroys the objects loaded from the bundle; only the first
				// match is unloaded, and its now-null entry is purged by a later scan.
				mAssetBundleList[i].Unload(true);
				break;
			}
		}
	}

	public bool FileChk(string path)
	{
		if(System.IO.File.Exists(path)) {
			return true;
		}
		return false;
	}
}
