/*
 * Spawns raindrops on a window from a fixed pool. Init clones ListMax RainDrop objects from a
 * prefab under this transform, and while IsEmit is on, Update turns accumulated time into drops at
 * random spots in a box. A drop counts as free while its GameObject is inactive: CreateDrop reuses
 * the first free one, and Hit deactivates one to return it. No drops are created beyond the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 窓用の雨滴粒子の管理用クラス
/// </summary>
public class WindowRainMgr : ClassBase
{
    public List<RainDrop> mRainDropList = new List<RainDrop>();
    //用意する雨滴の数
    public int ListMax = 50;
    //出現時のパーティクル数
    public int CreateParam = 1;
    //雨だれのインターバル時間
    public float DropInterValTime = 0.2f;
    //インターバルカウンタ
    public float CreateWaitTime;
    //雨出現を加速させる
    public float CreateTimePer = 3;
    //雨の生成インターバル
    public float CreateInterval = 1.0f;
    public Vector3 SpownRect;
    //流れ落ちる速さ
    public float SpeedMinX = -0.05f;
    public float SpeedMaxX = 0.05f;
    //上下する速さの最小と最大
    public float SpeedMinY = 0.01f;
    public float SpeedMaxY = 0.05f;
    //雨の大きさの最小と最大
    public float ScaleMin = 0.04f;
    public float ScaleMax = 0.08f;
    //雨の存在時間
    public float ActiveTimeMin = 1f;
    public float ActiveTimeMax = 2f;
    //生成座標
    public Vector3 CreatePos;
    //雨の生成有無
    public bool IsEmit = false;
    Vector3 line_size;

    /// <summary>
    /// 初期化してインスタンスを作る
    /// </summary>
    /// <param name="p"></param>
    public void Init(cGameMgr p)
    {
        SetGameMgr(p);
        // The loaded object serves only as a template and is destroyed after the copies are made.
        GameObject template_obj = Mgr.CreateObject("Prefab/WindowRain1");
        RainDrop template = template_obj.GetComponent<RainDrop>();
        template.ParentMgr = this;
        template.transform.parent = transform;
        template.transform.localPosition = Vector3.zero;
        template.transform.localRotation = Quaternion.Euler(Vector3.zero);
        for (int i = 0; i < ListMax; i++)
        {
            // Each copy is reparented and reset to this transform's origin; CreateDrop sets its
            // real position.
            RainDrop drop = Instantiate(template);
            drop.transform.parent = transform;
            drop.transform.localPosition = Vector3.zero;
            drop.transform.localRotation = Quaternion.Euler(Vector3.zero);
            mRainDropList.Add(drop);
        }
        Destroy(template_obj.gameObject);
        CreateWaitTime = 0;
    }
    void Update()
    {
        if (IsEmit== false) return;
        // Time accrues at CreateTimePer times the manager's DeltaTime, so a value of 3 makes drops
        // three times as frequent as CreateInterval alone would.
        CreateWaitTime += cGameMgr.Instance.DeltaTime * CreateTimePer;
        while (true)
        {
            // A zero or negative interval would loop forever, so spawning stops instead.
            if (CreateInterval <= 0) break;
            // Each whole interval spawns one drop and the remainder carries over. With DeltaTime
            // 0.8, rate 3 and interval 1, 2.4 accrues, two drops spawn and 0.4 is kept.
            if (CreateWaitTime >= CreateInterval)
            {
                CreateWaitTime -= CreateInterval;
                // When the pool is exhausted, the interval already subtracted is lost, not
                // retried.
                if (CreateDrop() == false) break;
                if (CreateWaitTime <= 0) break;
            }
            else break;
        }
    }

    /// <summary>
    /// ドロップを生成する
    /// </summary>
    private bool CreateDrop()
    {
        // Picks a random point in a box of size SpownRect centred on this transform; a size of 0
        // on an axis puts every drop at 0 on that axis.
        CreatePos.x = UnityEngine.Random.Range(-SpownRect.x / 2.0f, SpownRect.x / 2.0f);
        CreatePos.y = UnityEngine.Random.Range(-SpownRect.y / 2.0f, SpownRect.y / 2.0f);
        CreatePos.z = UnityEngine.Random.Range(-SpownRect.z / 2.0f, SpownRect.z / 2.0f);

        RainDrop rd = SearchDrop();
        if (rd != null)
        {
            rd.transform.localPosition = CreatePos;
            // Show gets a lifetime, a Y speed and a scale, each drawn from its min/max pair.
            rd.Show(
                       UnityEngine.Random.Range(ActiveTimeMin, ActiveTimeMax),
                       UnityEngine.Random.Range(SpeedMinY, SpeedMaxY),
                       UnityEngine.Random.Range(ScaleMin, ScaleMax));
            return true;
        }
        return false;
    }

    /// <summary>
    /// リストにある分から非表示のものを探す
    /// </summary>
    /// <returns></returns>
    private RainDrop SearchDrop()
    {
        // Linear scan from index 0, so early entries are reused first.
        for (int i = 0; i < mRainDropList.Count; i++)
        {
            if (mRainDropList[i].gameObject.activeSelf == false)
            {
                return mRainDropList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 非表示にすることで自然消滅させる
    /// </summary>
    /// <param name="hit_object"></param>
    public void Hit(GameObject hit_object)
    {
        //非表示にして自然消滅にする
        hit_object.SetActive(false);
    }
}
