/*
 * Moves a city background and four building objects up and down, each on its own cInter. The Set
 * methods give a target height and a duration, and SetCityPos sets all five from one event record.
 * UpdateYakei, called by the owner with its time step, advances every tween still running. All
 * five share one buffer whose x and z stay 0, so each object is placed at local x 0, z 0.
 */
using UnityEngine;

/// <summary>
/// 背景UP用
/// </summary>
public class YakeiDoom : MonoBehaviour {

    public GameObject CityBG;
    public GameObject Bill_Mdl0;
    public GameObject Bill_Mdl1;
    public GameObject Bill0;
    public GameObject Bill1;

    cInter BG_PosY = new cInter();
    cInter Bill_Mdl0_PosY = new cInter();
    cInter Bill_Mdl1_PosY = new cInter();
    cInter Bill0_PosY = new cInter();
    cInter Bill1_PosY = new cInter();

    Vector3 py = Vector3.zero;

    public void SetCityY(cInter.eInter inter,float to,float t)
    {
        // A duration of 0 writes the result at once, without waiting for UpdateYakei; each setter
        // below does the same.
        BG_PosY.Set(inter, to, t);
        if (t == 0)
        {
            py.y = BG_PosY.Get();
            CityBG.transform.localPosition = py;
        }
    }
    public void SetBillMdl0(cInter.eInter inter, float to, float t)
    {
        Bill_Mdl0_PosY.Set(inter, to, t);
        if (t == 0)
        {
            py.y = Bill_Mdl0_PosY.Get();
            Bill_Mdl0.transform.localPosition = py;
        }
    }
    public void SetBillMdl1(cInter.eInter inter, float to, float t)
    {
        Bill_Mdl1_PosY.Set(inter, to, t);
        if (t == 0)
        {
            py.y = Bill_Mdl1_PosY.Get();
            Bill_Mdl1.transform.localPosition = py;
        }
    }
    public void SetBill0(cInter.eInter inter, float to, float t)
    {
        Bill0_PosY.Set(inter, to, t);
        if (t == 0)
        {
            py.y = Bill0_PosY.Get();
            Bill0.transform.localPosition = py;
        }
    }
    public void SetBill1(cInter.eInter inter, float to, float t)
    {
        Bill1_PosY.Set(inter, to, t);
        if (t == 0)
        {
            py.y = Bill1_PosY.Get();
            Bill1.transform.localPosition = py;
        }
    }
    public void SetCityPos(event_data p)
    {
        // Needs six values; anything shorter is logged as an error and nothing moves.
        if(p == null || p.param == null || p.param.Length < 6)
        {
            Debug.LogError("SetCityPos Err!!");
            return;
        }
        // Layout: [0] city, [1] Bill_Mdl1, [2] Bill_Mdl0, [3] Bill0, [4] Bill1, and [5] a duration
        // shared by all. For example, {0, 10, 20, 30, 40, 2} sends Bill_Mdl0 to 20 and Bill_Mdl1
        // to 10 over 2.
        SetCityY(cInter.eInter.eAddSub, p.param[0], p.param[5]);
        SetBillMdl0(cInter.eInter.eAddSub, p.param[2], p.param[5]);
        SetBillMdl1(cInter.eInter.eAddSub, p.param[1], p.param[5]);
        SetBill0(cInter.eInter.eAddSub, p.param[3], p.param[5]);
        SetBill1(cInter.eInter.eAddSub, p.param[4], p.param[5]);
    }

    public void UpdateYakei(float t)
    {
        // Stopped tweens are skipped, so their objects keep their last position and are not
        // rewritten on each call.
        if (BG_PosY.IsStop() == false)
        {
            BG_PosY.UpDate(t);
            py.y = BG_PosY.Get();
            CityBG.transform.localPosition = py;
        }
        if (Bill_Mdl0_PosY.IsStop() == false)
        {
            Bill_Mdl0_PosY.UpDate(t);
            py.y = Bill_Mdl0_PosY.Get();
            Bill_Mdl0.transform.localPosition = py;
        }
        if (Bill_Mdl1_PosY.IsStop() == false)
        {
            Bill_Mdl1_PosY.UpDate(t);
            py.y = Bill_Mdl1_PosY.Get();
            Bill_Mdl1.transform.localPosition = py;
        }
        if (Bill0_PosY.IsStop() == false)
        {
            Bill0_PosY.UpDate(t);
            py.y = Bill0_PosY.Get();
            Bill0.transform.localPosition = py;
        }
        if (Bill1_PosY.IsStop() == false)
        {
            Bill1_PosY.UpDate(t);
            py.y = Bill1_PosY.Get();
            Bill1.transform.localPosition = py;
        }
    }
}
