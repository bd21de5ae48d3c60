/*
 * Drives a windshield wiper. CreateWiper builds a three-segment swing and sizes the trails;
 * StartWiper and StopWiper switch the repeat and the trail growth. The owner calls UpdateProc each
 * step with its own time value. The swing rotates ParentRot on z and counter-rotates ChildRot, and
 * the same call updates the main trail and the water trails whether or not the wiper moves.
 */
using UnityEngine;

/// <summary>
/// ワイパーの挙動とトレイル
/// </summary>
public class Wiper : MonoBehaviour
{
    public Transform ParentRot;     //補正用(外側)
    public Transform ChildRot;      //補正なしの差分
    public float ChildRotPer = 1f;  //子回転係数
    cListInter Rot = new cListInter();//回転用
    public float RotTime;           //回転時間
    public float StartAngle;        //標準位置
    public float ToAngle;           //往路端点
    public float WaitTime;          //端点でのウエイト
    float AllTime;                  //全体時間
    float Sec;                      //処理用変数
    public LocalTrail mLocalTrail;  //ローカル系のトレイルレンダラ
    public LocalTrail[] WiperWaterTail;    //水滴用のトレイルレンダラ
    public int WiperTrailMeshCnt = 60;      //ワイパー用のメッシュ数

    public int WiperWaterMeshCnt = 30;      //水滴用のメッシュ数
    public float SetShowTime = 2f;     //ワイパー用トレイルレンダラの効果時間
    public bool MoveFlg = false;       //動作フラグ
    public TrainBodyData mTrainBodyData;    //親の列車のデータ
    Vector2 offset_v = Vector2.zero;        //ローカルバッファ

    /// <summary>
    /// インスタンス生成時の初期化
    /// 列車データとの連携
    /// </summary>
    /// <param name="t"></param>
    public void CreateWiper(TrainBodyData t)
    {
        mTrainBodyData = t;
        CreateRot();
        // Overrides the inspector value, so the main trail always gets 180 segments.
        WiperTrailMeshCnt = 180;    
        if (mLocalTrail != null && WiperTrailMeshCnt > 0)
        {
            mLocalTrail.Create(WiperTrailMeshCnt);
        }
        if (WiperWaterTail != null)
        {
            for(int i = 0;i<WiperWaterTail.Length;i++)
            {
                if(WiperWaterTail[i]!=null)WiperWaterTail[i].Create(WiperWaterMeshCnt);
            }
        }
    }
    /// <summary>
    /// ワイパーの揺動動作開始
    /// </summary>
    public void StartWiper()
    {
        MoveFlg = true;
        // Sec restarts with the swing, so the first wrap comes after one full AllTime.
        Rot.ReStart();
        Sec = 0;
        if (mLocalTrail != null)
        {
            mLocalTrail.IsAddMesh = true;
        }
        if(WiperWaterTail != null)
        {
            for(int i = 0;i<WiperWaterTail.Length;i++)
            {
                if (WiperWaterTail[i] != null) WiperWaterTail[i].IsAddMesh = true;
            }
        }
    }
    /// <summary>
    /// ワイパーの停止  トレイル描画は続行
    /// </summary>
    public void StopWiper()
    {
        // Only stops the restart: UpdateProc keeps advancing Rot until it ends, so a sweep in
        // progress finishes back at StartAngle.
        MoveFlg = false;
        if (mLocalTrail != null)
        {
            mLocalTrail.IsAddMesh = false;
        }
        if(WiperWaterTail != null)
        {
            for(int i = 0;i<WiperWaterTail.Length;i++)
            {
                if(WiperWaterTail[i]!=null)WiperWaterTail[i].IsAddMesh = false;
            }
        }
    }
    /// <summary>
    /// ワイパーの軌跡の描画時間
    /// </summary>
    /// <param name="f"></param>
    public void SetWiperTailTime(float f)
    {
        SetShowTime = f;
        // Only shortens: a trail showing 3 with f 2 is cut to 2 at once, while a larger f waits
        // for WiperNextAction to raise ShowTime.
        if (mLocalTrail != null && mLocalTrail.ShowTime > SetShowTime)
        {
            mLocalTrail.SetShowTime(SetShowTime);
        }
    }
    /// <summary>
    /// 更新時の動作
    /// トレイル描画部も含めて担う
    /// </summary>
    /// <param name="t"></param>
    public void UpdateProc(float t)
    {
        if (MoveFlg == true)
        {
            Sec += t;
            // The overshoot is kept, so a cycle of 2.5 reached at Sec 2.6 restarts with Sec 0.1.
            if (Sec >= AllTime)
            {
                Sec -= AllTime;
                Rot.ReStart();
            }
        }
        // After StopWiper, Rot still advances until it ends; the transforms then keep their last
        // angle.
        if (Rot.IsEnd() == false)
        {
            Rot.UpDate(t);
            if (ParentRot != null)
            {
                ParentRot.localRotation = Quaternion.Euler(0, 0, Rot.Get());
            }
            if (ChildRot != null)
            {
                // Opposite sign: with ChildRotPer 1 and ChildRot under ParentRot, the child's net
                // z turn cancels to 0.
                ChildRot.localRotation = Quaternion.Euler(0, 0, -Rot.Get() * ChildRotPer);
            }
        }
        if (mLocalTrail != null)
        {
            mLocalTrail.TrailUpdate(t);
        }
        if (WiperWaterTail != null)
        {
            for (int i = 0; i < WiperWaterTail.Length; i++)
            {
                if (WiperWaterTail[i] != null) WiperWaterTail[i].TrailUpdate(t);
            }
        }
    }

    /// <summary>
    /// 行路の生成  片道生成を片道＋待ち＋片道に変更した
    /// </summary>
    private void CreateRot()
    {
        Rot.Create(3);
        // A zero-length first segment pins the start at StartAngle before the outward stroke.
        Rot.Set(0, cInter.eInter.eAddSub, StartAngle, StartAngle, 0);
        Rot.Set(1, cInter.eInter.eAddSub, StartAngle, ToAngle, RotTime);
        Rot.Set(2, cInter.eInter.eAddSub, ToAngle, StartAngle, RotTime);
        Rot.SetEnd();
        // The wait falls after the return stroke. RotTime 1 and WaitTime 0.5 give 2 of sweep out
        // and back, then 0.5 resting at StartAngle before the next restart.
        AllTime = RotTime * 2 + WaitTime;
        // Hooked as Rot's NextAction callback; it raises the trail show time back up to
        // SetShowTime after SetWiperTailTime has cut it.
        Rot.NextAction = WiperNextAction;
    }

    public void WiperNextAction()
    {
        if (mLocalTrail != null && mLocalTrail.ShowTime < SetShowTime)
        {
            mLocalTrail.ShowTime = SetShowTime;
        }
    }
}//class
