/*
 * Scrolls every DetailText label left by 25 units per unit of MgrUpdate time, resetting it to x =
 * 51 once its x drops below -50 minus half its width (for width 100, below -100); ChangeText swaps
 * a label's string and restarts it at x = 51.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLED : MonoBehaviour
{
    public Text[] DetailText;
    private Vector3 AddText = Vector3.zero;

    public void ChangeText(int index, string str)
    {
        DetailText[index].text = str;
        DetailText[index].rectTransform.localPosition = new Vector3(51.0f, DetailText[index].rectTransform.localPosition.y, DetailText[index].rectTransform.localPosition.z);
    }

    private void Update()
    {
        AddText.x = cGameMgr.Instance.MgrUpdate * -25.0f;

        for (int i = 0; i < DetailText.Length; i++)
        {
            DetailText[i].transform.localPosition += AddText;
            if (DetailText[i].rectTransform.localPosition.x < -50.0f - DetailText[i].rectTransform.sizeDelta.x / 2.0f)
                DetailText[i].rectTransform.localPosition = new Vector3(51.0f, DetailText[i].rectTransform.localPosition.y, DetailText[i].rectTransform.localPosition.z);
        }
    }
}
