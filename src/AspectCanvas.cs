/*
 * While IsAspectLayer is set, scrolls the upper images left and the lower images right by
 * 100×MgrUpdate per frame; SetAspectLayer also shows or hides every image.
 */
using UnityEngine;

public class AspectCanvas : MonoBehaviour {
	public bool IsAspectLayer;
	public UnityEngine.UI.Image[] mImageU=null,mImageD=null;
	public Vector3 Add=Vector3.zero;
	public void SetAspectLayer(bool flg){
		IsAspectLayer=flg;
		for(int i=0;i<mImageU.Length;i++){
			mImageU[i].gameObject.SetActive(IsAspectLayer);
		}
		for(int i=0;i<mImageD.Length;i++){
			mImageD[i].gameObject.SetActive(IsAspectLayer);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!IsAspectLayer){
			return;
		}
		Add.x=100*cGameMgr.Instance.MgrUpdate;
		for(int i=0;i<mImageU.Length;i++){
			mImageU[i].rectTransform.localPosition-=Add;
			// An image that is a full width past the edge jumps by the strip's total width; with
			// three 200-wide images, one reaching x=-200 moves to x=400.
			if(mImageU[i].rectTransform.localPosition.x<=-mImageU[i].rectTransform.rect.width){
				mImageU[i].rectTransform.localPosition+=new Vector3(mImageU[i].rectTransform.rect.width*mImageU.Length,0,0);
			}
		}
		for(int i=0;i<mImageD.Length;i++){
			mImageD[i].rectTransform.localPosition+=Add;
			if(mImageD[i].rectTransform.localPosition.x>=mImageD[i].rectTransform.rect.width){
				mImageD[i].rectTransform.localPosition-=new Vector3(mImageD[i].rectTransform.rect.width*mImageD.Length,0,0);
			}
		}
	}
}
