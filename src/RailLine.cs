/*
 * Each RailLine is a node in a linked track graph: Next, Prev and Group hold neighbouring lines,
 * and Parent ties it to a Rail. The Add methods prune a list with NullRemove, then insert a link
 * only if it is absent. MathLength ranks Next and sets Length to the distance to Next[0]. RailPos
 * pairs a line with a float.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class RailLine : MonoBehaviour {

	public Rail Parent;
	public int Priority;
	public List<RailLine> Next = new List<RailLine>();
	public List<RailLine> Prev = new List<RailLine>();
	public List<RailLine> Group = new List<RailLine>();

	public RailLine()
	{
	}
	// 並び替え用
	public RailLine GetNextParentRail(Rail r)
	{
		if (Parent.RailIndex != r.RailIndex) return this;
		if (Next == null || Next.Count <= 0) return null;
		return Next[0].GetNextParentRail(r);
	}


	// 次が指定の線路の場合、優先度を高く
	public void NextSort(int rail_index)
	{
		for (int i=0;i<Next.Count;i++) {
			if (Next[i].Parent.RailIndex == rail_index) Next[i].Priority = 2;
		}
		if (Next.Count>1) Next.Sort(Sort);	
	}

	public int BoneNo = -1;
	// 骨の番号を取得して登録
	public void GetBoneNo()
	{
		var regex = new Regex (@"[^0-9]");// 数値以外
		// Keeps only the digits of the object name, so "bone12" gives 12; a name with no digits
		// makes int.Parse throw.
		BoneNo = int.Parse(regex.Replace(this.gameObject.name, string.Empty));
		regex = null;
	}

	public float Length;
	// 距離測る
	public void MathLength()
	{
		if (Next.Count <= 0) {
			Debug.LogError("No Next!!");
			return;
		}
		if (BoneNo < 0) GetBoneNo();
		NullRemove(Next);
		NullRemove(Prev);
		if (Next.Count <= 0) {
			Debug.LogError("NullRemove Next!!");
			return;
		}
		// Lines on another Rail get 1 and same-Rail lines get 0, so after the descending sort
		// Next[0] prefers a different Rail.
		for (int i=0;i<Next.Count;i++) {
			if (Next[i].Parent != Parent) {
				Next[i].Priority = 1;
			} else {
				Next[i].Priority = 0;
			}
		}
		if (Next.Count>1) Next.Sort(Sort);
		if (Next == null || Next.Count <= 0 || Next[0] == null) {
			Debug.LogError("Next Null!!");
			Length = 0;
			return;
		}
		Length = Vector3.Distance (transform.position,Next[0].transform.position);
	}

	// 正順負順ソート
	private static int Sort(RailLine obj1, RailLine obj2)
	{
		if(obj1.Priority > obj2.Priority)
		{
			return -1;//入れ替えない
		}
		else
			if(obj1.Priority < obj2.Priority)
			{
				return 1;//入れ替え
			}
		return 0;//入れ替えない
	}

	// nullなやつ削除
	public void NullRemove(List<RailLine> list)
	{
		for (int i=0;i<list.Count;i++) {
			if (list [i] == null) {
				list.RemoveAt (i);
				i--;
			}
		}
		// When two slots match, the earlier one is removed, so the last copy of each duplicate
		// survives.
		for (int i=0;i<list.Count;i++) {
			for (int j=0;j<list.Count;j++) {
				if (i == j) continue;
				if (list[i] == list[j]) {
					// Slot i now holds the next entry, so it is checked again from the start.
					list.RemoveAt(i);
					i--;
					break;
				}
			}
		}
		for(int i=0;i<list.Count;i++) {
			if (Vector3.Distance (transform.position,list [i].transform.position) > 100.0f) {
				Debug.LogError(Parent.name + "Length100!!");
				list.RemoveAt (i);
				i--;
			}
		}
		for (int i=0;i<list.Count;i++) {
			if (list[i] == null) {
				list.RemoveAt (i);
				i--;
			}
		}
	}

	public void AddNext(RailLine r, bool is_this_trans_del)
	{
		NullRemove (Next);
		// 自身のトランジッション配下は消去する
		if (is_this_trans_del) {
			for (int i=0;i<Next.Count;i++) {
				if (Next[i].Parent == Parent) {
					Next.RemoveAt(i);
					i--;
				}
			}
		}
		for (int i=0;i<Next.Count;i++) {
			if (Next[i] == r) return;
		}
		Next.Add (r);
		if (r.Parent == null) Debug.LogError("Parent Null!!");
	}

	public void AddPrev(RailLine r)
	{
		NullRemove (Prev);
		for (int i=0;i<Prev.Count;i++) {
			if (Prev[i] == r) return;
		}
		Prev.Add (r);
	}

	public void AddGroup(RailLine r)
	{
		NullRemove (Group);
		for (int i=0;i<Group.Count;i++) {
			if (Group[i] == r) return;
		}
		Group.Add (r);
	}
}

public class RailPos {
	public RailLine r;
	public float p;

	public RailPos () {}
	public RailPos (RailLine r, float p) {
		this.r = r;
		this.p = p;
	}
}
