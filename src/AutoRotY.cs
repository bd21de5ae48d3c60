using UnityEngine;

/// <summary>
/// Spins the object about local Y with a two-step looping interpolation: 0 to To degrees (3600 by
/// default, ten turns) over Sec, then a step over RetSec. It advances by the game manager's
/// per-frame update amount.
/// </summary>
public class AutoRotY: MonoBehaviour
{
    public float To = 360 * 10;
    public float Sec = 12;
    public float RetSec = 13;
    private cInter.eInter InterType = cInter.eInter.eAddSub;


    private cListInter Rot = new cListInter();
    // Use this for initialization
    void Awake()
    {
        this.Rot.Create(2);
        this.Rot.Set(0, this.InterType, 0, this.To, this.Sec);
        this.Rot.Set(1, this.InterType, 0, this.RetSec);
        this.Rot.SetLoop(true);
    }

    // Update is called once per frame
    void Update()
    {
        this.Rot.UpDate(cGameMgr.Instance.MgrUpdate);
        transform.localRotation = Quaternion.Euler(0, this.Rot.Get(), 0);
    }
}
