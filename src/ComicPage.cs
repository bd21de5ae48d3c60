/*
 * SearchUITex collects the UITexture and Koma components under this object and builds uitex_string
 * as tab-separated text: a table of texture names, a table giving each texture its own index with
 * -1 in the other four columns, then three command rows per Koma.
 */
using UnityEngine;

public class ComicPage : MonoBehaviour {
	public string uitex_string;
	public UITexture[] ui_tex=null;
	public Koma[] koma_list=null;
	public void SearchUITex(){
		ui_tex = this.gameObject.GetComponentsInChildren<UITexture>();
		koma_list = this.gameObject.GetComponentsInChildren<Koma>();
		uitex_string=ui_tex.Length+"" + "\tファイル名";
		uitex_string+="\n";

		for (int i = 0; i < ui_tex.Length; i++) {
			// Every UITexture needs a mainTexture here, or reading its name throws.
			uitex_string += i + "\t" + ui_tex[i].mainTexture.name;
			uitex_string+="\n";
		}
		uitex_string+="\n";
		uitex_string+="\n";

		uitex_string+=ui_tex.Length+"" + "\t原稿画像番号"+"\tx"+"\ty"+"\tw"+"\th";
		uitex_string+="\n";

		for (int i = 0; i < ui_tex.Length; i++) {
			uitex_string += i+"\t"+i+ "\t"+"-1"+"\t"+"-1"+"\t"+"-1"+"\t"+"-1";
			uitex_string+="\n";
		}
		uitex_string+="\n";
		uitex_string+="\n";

		for (int i = 0; i < koma_list.Length; i++) {
			uitex_string +="画像設定"+"\t"+i+"\t"+ i;
			uitex_string+="\n";

			
			Vector3 v =koma_list[i].transform.localPosition;
			uitex_string+="画像移動"+"\t"+i+"\t"+Mathf.FloorToInt(v.x)+"\t"+Mathf.FloorToInt(v.y)+"\t"+"0"+"\t"+"0";
			uitex_string+="\n";

			uitex_string+="画像アルファ"+"\t"+i+"\t"+"0"+"\t"+"255"+"\t"+"60"+"\t"+"0";
			uitex_string+="\n";
		}
	}
}
