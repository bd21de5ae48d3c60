/*
 * Loops a cInter between FromPos and ToPos over MoveTime and writes it to local x or y. loca_pos
 * is set nowhere else, so the other two axes are held at 0.
 */
using UnityEngine;

/// <summary>
/// UIを動かす
/// </summary>
public class UI_Move : MonoBehaviour
{
    public float FromPos;
    public float ToPos;
    public float MoveTime;

    public cInter.eInter Inter;

    public bool IsX;

    cInter Pos = new cInter();

    Vector3 loca_pos;

    void Awake()
    {
        Pos.Set(Inter, FromPos, ToPos, MoveTime);
        Pos.SetLoop(true);
    }

    void Update()
    {
        Pos.UpDate(cGameMgr.Instance.MgrUpdate);
        if(IsX) loca_pos.x = Pos.Get();
        else
        {
            loca_pos.y = Pos.Get();
        }
        transform.localPosition = loca_pos;
    }
}
