/*
 * When IsCap is set, reads the screen after this camera renders and saves it as a PNG named from
 * the seconds since startup. IsCap is then cleared, so one request gives one capture.
 */
using UnityEngine;
using System;
using System.IO;// save as

/// <summary>
/// boolが立ったらスクショキャプチャーして、FileNameにファイル名保存する
/// </summary>
public class ScreeenCapture : MonoBehaviour {

	public string FileName;
	public bool IsCap;

	private void OnPostRender()
	{
		if(IsCap)
		{
			Take();
			IsCap = false;
		}
	}

	//キャプチャー
	protected void Take()
	{
		try
		{
			FileName = "SS" + Time.realtimeSinceStartup.ToString() + ".png";
			Texture2D tex = new Texture2D (Screen.width, Screen.height, TextureFormat.ARGB32, false);
			tex.ReadPixels (new Rect(0,0,Screen.width,Screen.height), 0, 0);
			tex.Apply();			
			byte[] png = tex.EncodeToPNG();
			UnityEngine.Object.Destroy(tex);

			// The name is relative, so the file lands in the process's working directory; any
			// failure is caught and only logged.
			File.WriteAllBytes(FileName,png);//アクセス権にかかる
		}
		catch (Exception ex)
		{ 
			Debug.LogError(ex.Message); 
		}
	}	
}
