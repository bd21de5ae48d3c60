using UnityEngine;
using System.Collections;

public class LoadURL : MonoBehaviour {

	public bool	LoadingFlg;
	public float LoadProgress;
	public void Load(string data_path)
	{
		StartCoroutine(_Load(data_path));
	}

	public delegate void LoadCompCallBack(WWW www, string file_name);
	public delegate void ErrCallBack(string str = null);
	public LoadCompCallBack LoadComp;
	public ErrCallBack Err;
	IEnumerator _Load(string data_path)
	{
		// Downloads run one at a time; later calls wait until the current one ends.
		while(LoadingFlg){ yield return null; }
		LoadingFlg = true;
		WWW www = new WWW("http://www.downloads.example/d5/"+data_path);
		// The error is set only once the request is done, so a done request with an error goes
		// round once more to reach the error branch.
		while(!www.isDone || www.error != null)
		{
			// On error LoadingFlg is cleared before Err is called, so the next queued load can
			// start.
			if(www.error != null)
			{
				LoadingFlg = false;
				if(Err != null)
				{
					Err(www.error);
				}
				yield break;
			}
			LoadProgress = www.progress;
			yield return null;
		}
		LoadProgress = 1f;
		if(LoadComp!=null)
		{
			LoadComp(www,data_path);
		}
		LoadingFlg=false;
	}
}
