/*
 * Builds a fading ribbon mesh behind two moving anchor points, using fixed arrays of four vertices
 * and six indices per segment slot. Create allocates the arrays and the mesh and must run first.
 * TrailUpdate is then called with the elapsed time: it ages every live segment, fades its vertex
 * alpha and stretches the newest segment to the anchors, and when IsAddMesh is set it adds a
 * segment every AddTime. A slot is reused once its ViewTime drops to zero or below, and live
 * segments are chained from oldest to newest through Prev and Next.
 */
using System;
using UnityEngine;

/// <summary>
/// One segment slot. Index is its position in the arrays and ViewTime is its remaining life, where
/// zero or less means free. Prev is the older neighbour and Next the newer one, so Next is null on
/// the newest segment and Prev is null on the oldest.
/// </summary>
public class LocalTrailData
{
    public int Index;
    public float ViewTime;
    public LocalTrailData Prev = null;
    public LocalTrailData Next = null;
}

public class LocalTrail : MonoBehaviour {
    public Bounds TrailBound;

    public MeshRenderer mMeshRenderer;
    public MeshFilter mMeshFilter;

    public Transform ViewUpTransform;
    public Transform ViewBtmTransform;
    public Transform MeshUpTransform;
    public Transform MeshBtmTransform;

    public bool IsAddMesh;

    public Mesh local_mesh;
    public int mMeshMax;
    public int CreateIndex;

    public Color BaseColor;
    public float BaseColor_Alpha;

    public Vector3[] MeshVerTex;
    public int[] Triangle;
    public Vector2[] UV;
    public Color[] vColor;
    public LocalTrailData[] mTrailData;

    public float AddTime = 0.016f;
    public float ShowTime;

    private float loacltime;

    private int add_index;
        int color_index;
        int prev_index;
        int next_index;
        float per;

    /// <summary>
    /// Caps every slot at twice the new ShowTime; changing ShowTime to 0.2 cuts a ViewTime of 0.9
    /// to 0.4, which UpdateMesh then divides by 0.2.
    /// </summary>
    public void SetShowTime(float f)
    {
        ShowTime = f;

        for(int i = 0; i < mMeshMax; ++i)
        {
            if (mTrailData[i].ViewTime > ShowTime * 2)
                mTrailData[i].ViewTime = ShowTime * 2;
        }

    }

    public void Create(int max_mesh)
    {
        BaseColor_Alpha = BaseColor.a;

        if (max_mesh > 0)
        {
            mMeshMax = max_mesh;
        }

        local_mesh = new Mesh();
        CreateIndex = 0;

        if (ViewUpTransform != null)
            MeshUpTransform.position = ViewUpTransform.position;
        if (ViewBtmTransform != null)
            MeshBtmTransform.position = ViewBtmTransform.position;


        // Only slot 0 gets a starting quad, and its z stays 0; the other slots keep all-zero
        // indices and draw nothing until AddMesh fills them.
        MeshVerTex = new Vector3[max_mesh * 4];
        MeshVerTex[0].x = MeshBtmTransform.localPosition.x;
        MeshVerTex[0].y = MeshBtmTransform.localPosition.y;
        MeshVerTex[1].x = MeshUpTransform.localPosition.x;
        MeshVerTex[1].y = MeshUpTransform.localPosition.y;
        MeshVerTex[2].x = MeshBtmTransform.localPosition.x;
        MeshVerTex[2].y = MeshBtmTransform.localPosition.y;
        MeshVerTex[3].x = MeshUpTransform.localPosition.x;
        MeshVerTex[3].y = MeshUpTransform.localPosition.y;

        Triangle = new int[max_mesh * 6];
        Triangle[0] = 0;
        Triangle[1] = 1; 
        Triangle[2] = 2;
        Triangle[3] = 1;
        Triangle[4] = 0;
        Triangle[5] = 3;

        vColor = new Color[MeshVerTex.Length];
        for (int i = 0; i < vColor.Length; ++i)
        {
            vColor[i] = BaseColor;
        }

        // U is 0 on vertices 0 and 1 and 1 on vertices 2 and 3, so the texture spans from the
        // bottom edge to the top edge; V is always 0.
        UV = new Vector2[MeshVerTex.Length];
        for (int i = 0; i < max_mesh; ++i)
        {
            UV[i * 4] = new Vector2(0, 0);
            UV[i * 4 + 1] = new Vector2(0, 0);
            UV[i * 4 + 2] = new Vector2(1, 0);
            UV[i * 4 + 3] = new Vector2(1, 0);
        }

        mTrailData = new LocalTrailData[max_mesh];
        for (int i = 0; i < max_mesh; ++i)
        {
            mTrailData[i] = new LocalTrailData();
        }
		mTrailData[CreateIndex].Index = 0;
		mTrailData[CreateIndex].ViewTime = ShowTime;

        local_mesh.vertices = MeshVerTex;
        local_mesh.triangles = Triangle;
        local_mesh.uv = UV;
        local_mesh.RecalculateBounds();

        TrailBound = local_mesh.bounds;

        mMeshFilter.mesh = local_mesh;
    }

    public void ClearMesh()
    {
        for(int i=0; i < mMeshMax; ++i)
            ClearMesh(i);

        local_mesh.colors = vColor;
    }

    private void AddMesh()
    {
        // Takes the lowest-numbered free slot. If all mMeshMax slots are live, it logs an error
        // and adds nothing; with ShowTime 0.5 and AddTime 0.016, about 32 segments are live at
        // once.
        int set_index = -1;

        for(int i=0; i < mMeshMax; ++i)
        {
            //終了
            if (mTrailData[i].ViewTime <= 0)
            {
                set_index = i;
                break;
            }
        }

        if(set_index < 0)
        {
            Debug.LogError("AddMesh!!");
            return;
        }

        add_index = set_index * 4;
        prev_index = mTrailData[CreateIndex].Index * 4;


        // If the head's own slot is being reused, the chain has ended, so the trailing edge starts
        // at the anchors. Otherwise the trailing edge copies the head's leading edge (vertices 1
        // and 2), so the segments join without a gap.
        if (set_index == CreateIndex)
		{
            MeshVerTex[add_index] = MeshBtmTransform.localPosition;
			MeshVerTex[add_index+3] = MeshUpTransform.localPosition;
        }
        else
		{
            MeshVerTex[add_index] = MeshVerTex[prev_index+1];
			MeshVerTex[add_index+3] = MeshVerTex[prev_index+2];
        }
		// The leading edge starts on the trailing edge, so the quad has zero area until
		// UpdateVerTex moves vertices 1 and 2 on the next update.
		MeshVerTex[add_index+1] = MeshUpTransform.localPosition;
		MeshVerTex[add_index+2] = MeshBtmTransform.localPosition;

		int tri_index = set_index * 6;
        Triangle[tri_index] = add_index;
        Triangle[tri_index+1] = add_index+1;
        Triangle[tri_index+2] = add_index+2;
        Triangle[tri_index+3] = add_index+2;
        Triangle[tri_index+4] = add_index+3;
        Triangle[tri_index+5] = add_index;

        if (CreateIndex != set_index)
        {
			mTrailData[CreateIndex].Next = mTrailData[set_index];
			mTrailData[set_index].Prev = mTrailData[CreateIndex];
		}
        else
        {
			mTrailData[CreateIndex].Next = null;
			mTrailData[CreateIndex].Prev = null;
        }

		mTrailData[set_index].Index = set_index;
		mTrailData[set_index].ViewTime = ShowTime;

        color_index = mTrailData[set_index].Index * 4;
        vColor[color_index] = BaseColor;
        vColor[color_index+1] = BaseColor;
        vColor[color_index+2] = BaseColor;
        vColor[color_index+3] = BaseColor;

        CreateIndex = set_index;

        local_mesh.vertices = MeshVerTex;
        local_mesh.triangles = Triangle;
        local_mesh.colors = vColor;
        local_mesh.RecalculateBounds();

        TrailBound = local_mesh.bounds;
  }

    private void UpdateMesh(float t)
	{
        if (ViewUpTransform != null)
            MeshUpTransform.position = ViewUpTransform.position;
        if (ViewBtmTransform != null)
            MeshBtmTransform.position = ViewBtmTransform.position;


        //存在するメッシュのtime-1
        for(int i=0; i < mMeshMax; ++i)
        {
            if (mTrailData[i].ViewTime <= 0)
                continue;

            // Subtracts the elapsed time from each live segment. A segment that reaches zero or
            // less is cleared at once, which frees its slot and unlinks it.
            mTrailData[i].ViewTime -= t;

            //終了
            if (mTrailData[i].ViewTime <= 0)
            {
                ClearMesh(i);
            }
        }


        for(int i=0; i < mMeshMax; ++i)
        {
			if (mTrailData[i].ViewTime <= 0)
                continue;

            // The fade ratio falls from 1 toward 0 over the segment's life; a ViewTime of 0.2 with
            // a ShowTime of 0.5 gives alpha 0.4.
            per = mTrailData[i].ViewTime / ShowTime;

            color_index = mTrailData[i].Index * 4;

			//鑑最終
			if (mTrailData[i].Next == null)
            {
                vColor[color_index].a = per;
                vColor[color_index + 3].a = per;
				UpdateVerTex(color_index);
			}

			// A segment's leading edge (vertices 1 and 2) sits on the newer segment's trailing
			// edge (vertices 0 and 3), so both receive this segment's ratio and the seam keeps one
			// colour.
			if (mTrailData[i].Prev != null)
            {
                vColor[color_index + 1].a = per;
                vColor[color_index + 2].a = per;

                if (mTrailData[i].Next != null)
                {
                    next_index = mTrailData[i].Next.Index * 4;
                    vColor[next_index].a = per;
                    vColor[next_index + 3].a = per;
                }
            }
			else if (mTrailData[i].Prev == null)
			{
				// On the oldest segment the trailing edge is forced to 0, so the tail tapers out.
				vColor[color_index].a = 0;
				vColor[color_index + 1].a = per;
				vColor[color_index + 2].a = per;
				vColor[color_index + 3].a = 0;

                if (mTrailData[i].Next != null)
                {
                    next_index = mTrailData[i].Next.Index * 4;
                    vColor[next_index].a = per;
                    vColor[next_index + 3].a = per;
                }
            }
		}

		local_mesh.colors = vColor;


    }

    private void UpdateVerTex(int ver_tex_index)
	{
        MeshVerTex[ver_tex_index + 1] = MeshBtmTransform.localPosition;
        MeshVerTex[ver_tex_index + 2] = MeshUpTransform.localPosition;

        local_mesh.vertices = MeshVerTex;
        local_mesh.RecalculateBounds();

        TrailBound = local_mesh.bounds;

    }

    private void UpdateUV()
    {
        local_mesh.uv = UV;
    }

    //i番目のメッシュをクリア
    private void ClearMesh(int index)
	{
        // ViewTime -1 marks the slot free for AddMesh; the geometry stays in place but is hidden
        // by zero alpha. The newer neighbour loses its Prev link and is then treated as the
        // oldest.
        mTrailData[index].ViewTime = -1;

		//次があったら消す
		if (mTrailData[index].Next != null)
		{
			mTrailData[index].Next.Prev = null;
		}
		//自分の関連消す
		mTrailData[index].Next = null;
		mTrailData[index].Prev = null;
 
        //描画を消す
        color_index = mTrailData[index].Index*4;
        vColor[color_index].a = 0;
        vColor[color_index+1].a = 0;
        vColor[color_index+2].a = 0;
        vColor[color_index+3].a = 0;

    }


    /// <summary>
    /// Does nothing for a rate of zero or less. The add timer is lowered only while it is not
    /// negative, and each add refills it by AddTime, so at most one segment is added per call and
    /// any shortfall carries over. With AddTime 0.016 and rate 0.02, starting from 0, the timer
    /// goes 0 to -0.004 (add), then to 0.012 (add), then to 0.008 (add).
    /// </summary>
    public void TrailUpdate(float rate)
    {
        if (rate > 0)
        {
            UpdateMesh(rate);

            //追加あり
            if (IsAddMesh)
            {
                if (loacltime >= 0)
                    loacltime -= rate;

                //新規追加
                if (loacltime <= 0)
                {
                    loacltime += AddTime;
                    AddMesh();
                }
            }
        }

    }

}
