/*
 * Animates a night city: each building's red light material pulses on a looping cListInter, and
 * each cloud material's texture offset drifts. Awake finds the materials by name and builds the
 * per-object state. Update advances everything by the manager step, skipping objects whose
 * material was not found.
 */
using System;
using UnityEngine;
/// <summary>
/// 夜景のビル灯と雲の演出
/// </summary>
public class YakeiD4 : MonoBehaviour
{
    public GameObject[] Bill;
    cListInter[] BillRed;
    public Material[] RedMaterial;
    public Color[] RedColor;

    //雲用
    public GameObject[] Cloud;
    public Material[] CloudMaterial;
    public Vector2[] CloudAdd;
    public float[] CloudSpeedX;
    public float[] CloudSpeedY;

    void Awake()
    {
        // These arrays are rebuilt here to match Bill and Cloud, replacing any values set in the
        // inspector.
        BillRed = new cListInter[Bill.Length];
        RedMaterial = new Material[Bill.Length];
        RedColor = new Color[Bill.Length];
        int i;
        for (i = 0; i < Bill.Length; i++)
        {
            BillRed[i] = new cListInter();
            BillRed[i].Create(2);
            // Rises from 0 to 1 over 3 to 4 units and falls back over 2 to 3; the random lengths
            // keep the buildings from blinking in step.
            BillRed[i].Set(0, cInter.eInter.eSub, 0, 1, 2 + UnityEngine.Random.Range(1.0f, 2.0f));
            BillRed[i].Set(1, cInter.eInter.eAdd, 1, 0, 1 + UnityEngine.Random.Range(1.0f, 2.0f));
            BillRed[i].SetLoop(true);

            Material[] mt = Bill[i].GetComponent<Renderer>().materials;
            for (int j = 0; j < mt.Length; j++)
            {
                // Substring match on the instanced material name: with several matches the last
                // one wins, and with none the slot stays null.
                if (mt[j].name.IndexOf("red_high") >= 0)
                {
                    RedMaterial[i] = mt[j];
                }
            }
            RedColor[i] = new Color();
        }
        CloudMaterial = new Material[Cloud.Length];
       
        CloudAdd = new Vector2[Cloud.Length];
        CloudSpeedX = new float[Cloud.Length];
        CloudSpeedY = new float[Cloud.Length];
        for (i = 0; i < Cloud.Length; i++)
        {
            Material[] mt = Cloud[i].GetComponent<Renderer>().materials;
            for (int j = 0; j < mt.Length; j++)
            {
                if (mt[j].name.IndexOf("clowd") >= 0)
                {
                    CloudMaterial[i] = mt[j];
                }
            }
            // Random start offset of 0.1 to 0.3 and speed of 0.01 to 0.03 per axis, so the clouds
            // start and drift differently.
            CloudAdd[i] = new Vector2(UnityEngine.Random.Range(0.1f, 0.3f), UnityEngine.Random.Range(0.1f, 0.3f));
            CloudSpeedX[i] = UnityEngine.Random.Range(0.01f, 0.03f);
            CloudSpeedY[i] = UnityEngine.Random.Range(0.01f, 0.03f);
        }
    }
    void Update()
    {
        for (int i = 0; i < Bill.Length; i++)
        {
            if (RedMaterial[i] != null)
            {
                BillRed[i].UpDate(cGameMgr.Instance.MgrUpdate);
                // Only the red channel varies, from black to full red; alpha is fixed at 1.
                RedColor[i] = new Color(BillRed[i].Get(), 0, 0, 1);
                RedMaterial[i].SetColor(Define.Shader_Color, RedColor[i]);
            }
        }
        for (int i = 0; i < Cloud.Length; i++)
        {
            if (CloudMaterial[i] != null)
            {

                // The offset grows by speed times the manager step each frame and is never reset.
                CloudAdd[i].x += cGameMgr.Instance.MgrUpdate * CloudSpeedX[i];
                CloudAdd[i].y += cGameMgr.Instance.MgrUpdate * CloudSpeedY[i];
                CloudMaterial[i].SetTextureOffset("_MainTex", CloudAdd[i]);
            }
        }
    }
}
