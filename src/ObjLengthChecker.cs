/*
 * Detects when a target comes within a set distance of positions dropped along a moving parent's
 * path. ObjLengthMgr keeps a fixed pool of ObjLength slots made by Create. While IsAdd is set, its
 * Chk drops the parent's current position into a free slot every AddBaseTime seconds. Each live
 * slot expires after ActiveTime; until then it measures its distance to the target, and on a hit
 * it reports through the manager to the ObjLengthChecker's HitProc and frees itself.
 */
using UnityEngine;

//距離判定を行うクラス
//渡された座標を見て、一定範囲にTransformがあるか判定してくれる


using System.Collections.Generic;
public class ObjLengthChecker : MonoBehaviour {
	
	//当たったら
	public System.Action<ObjLength> HitProc;
	
	/// <summary>
	/// Forwards to HitProc only when a listener is attached.
	/// </summary>
	public void Hit(ObjLength p)
	{
		if(HitProc!=null)
		{
			HitProc(p);
		}
	}
}

public class ObjLengthMgr
{
	public List<ObjLength> obj_list = new List<ObjLength>();
	public Transform Parent;

	public bool IsAdd;
	public ObjLengthChecker TargetTransform;
	public float Distance = 6;
	public float ActiveTime = 1;
	public float AddBaseTime = 0.1f;
	public float AddTime;
	
	public void Create(int cnt,ObjLengthChecker t,Transform p)
	{
		Parent = p;
		this.TargetTransform = t;
		ClearList();
		for(int i=0;i<cnt;i++)
		{
			obj_list.Add(new ObjLength(this,this.TargetTransform));
		}
	}
	
	void ClearList()
	{
		for(int i=0;i<obj_list.Count;i++)
		{
			obj_list[i] = null;
		}
		obj_list.Clear();	
	}
	
	/// <summary>
	/// Fills only the first free slot (Distance 0 or less); when every slot is in use, the position
	/// is dropped.
	/// </summary>
	public void Add(float distance,Vector3 pos)
	{
		for(int i=0;i<obj_list.Count;i++)
		{
			if(obj_list[i].Distance<=0)
			{
				obj_list[i].Set(distance,pos,ActiveTime);
				break;
			}
		}
	}
	
	public void Chk(float t)
	{
		if(IsAdd)
		{
			// AddTime keeps its remainder: with a base of 0.1 and a 0.13 frame, -0.03 + 0.1 leaves
			// 0.07. At most one position is added per call.
			AddTime-=t;
			if(AddTime<=0)
			{
				Add(Distance,Parent.position);
				AddTime+=AddBaseTime;
			}
		}
		
		
		for(int i=0;i<obj_list.Count;i++)
		{
			if(obj_list[i].Distance>0)
			{
				obj_list[i].Chk(t);
			}
		}
	}
	
	public void Hit(ObjLength p)
	{
		if(this.TargetTransform!=null)
		{
			this.TargetTransform.Hit(p);
		}
	}
}

public class ObjLength
{
	public ObjLengthMgr Parent;
	public float ActiveTime;
	public float ChkTime;
	public float Distance;
	public Vector3 Pos;
	public ObjLengthChecker TargetTransform;
	float dist;
	public ObjLength(ObjLengthMgr p,ObjLengthChecker t)
	{
		this.Parent = p;
		TargetTransform = t;
	}
	public void Set(float distance,Vector3 pos,float active_time)
	{
		ActiveTime = active_time;
		ChkTime = 0;
		Distance = distance;
		Pos = pos;
		
	}
	
	public void Chk(float t)
	{

		if(ActiveTime>0)
		{
			ActiveTime-=t;
			if(ActiveTime<=0)
			{
				Inactive();
				return;
			}	
		}
		
		ChkTime-=t;
		if(ChkTime>0)
		{
			return;
		}
		
		dist = Vector3.Distance(Pos,TargetTransform.transform.position);	
		if(dist<Distance)
		{
			Parent.Hit(this);
			Inactive();
			return;
		}
		
		// Checks again sooner when the target is close; at 500 units the next check is 0.5 seconds
		// away.
		ChkTime = dist/1000;
	}
	
	public void Inactive()
	{
		Distance = 0;
	}
}
