/*
 * Moves a wheel along a graph of RailLine segments, holding the current rail in NowRail and the
 * offset along it in WheelPos's local z. Wheels chain through PrevWheel and ParentWheel: AddSpeed
 * passes the same step down PrevWheel, and UpdatePos recurses the same way, so the chain is driven
 * from its lead. ChkNextRail picks the next rail from Dir and the sign of Add.z, ChkRailPos
 * carries overflow across rails, and MathRailPer blends RailBank between rails. GetRailPos,
 * GetNext and GetPrev find a point at a distance, and the IS_DOSAN flag diverts movement onto a
 * straight DosanLine.
 */
using UnityEngine;

public class TrainWheel : MonoBehaviour
{
	public RailLine			NowRail;									// 今動いているレール
	public Transform		WheelPos;									// 車輪位置

	public Transform		CamPos;
	public Transform		FW_Pos;										// 次車輪位置
	public float			Old_Add;									// 一つ前の更新量
	public RailLine			NextRail;									// 次に行くレール
	public bool				IsBack;										// 下り線か
	public bool				WheeleStop;									// 止まったか
	public const ulong		RESV_DOSAN = 0x1;		// 予約道産フラグ
	public const ulong		IS_DOSAN = 0x2;			// 到産フラグ
	public const ulong		IS_RETURN = 0x8;			// 折り返し
	/// <summary>
	/// Only IS_DOSAN and IS_RETURN are checked in this class; EnableDosan sets IS_DOSAN and
	/// DosanAdd clears it.
	/// </summary>
	private cBit32			WheelFlg = new cBit32();						// 汎用フラグ情報

	public TrainWheel		PrevWheel;									// 前の車輪位置
	public TrainWheel		ParentWheel;								// 親
	public int				Dir = 1;									// 進行方向
	public float			WheelLength;								// 車輪幅
	public float			RailPosPer = 0;
	public Vector3			Add = Vector3.zero;							// 移動量
	public DosanLine		mDosanLine = new DosanLine();				// 到産情報
	public Quaternion		RailBank = Quaternion.identity;																	// レール用正面ベクトル
								
	public bool				DebugDraw;
	public bool				InitFlg;
	public float			DebugAdd;
	public bool				DebugAddFlg;
	public bool				DebugAddPos;
	public float			DebugGetPos;
	public RailLine			DebugAddRail;
	public float			DebugAddRailPos;
	public bool				SetBackWheel;

	/// <summary>
	/// Scratch vector for writing WheelPos; only its z is ever assigned, so x and y stay 0.
	/// </summary>
	private Vector3			_pos = Vector3.zero;
	private float			len;
	/// <summary>
	/// Shared result of GetRailPos, GetNext and GetPrev: every call overwrites and returns this
	/// same object, so read it before the next call.
	/// </summary>
	private RailPos			ret;
	
	public bool				CamTargetFlg;

	public TrainTrack		ParentTrack;
	public MatCenter		mMatCenter;

	public void ChangeDir(int dir)
	{
		Dir = dir;
		if (PrevWheel != null)
		{
			PrevWheel.ChangeDir(Dir);
		}
	}

	public bool IsDosan()
	{
		return WheelFlg.ChkFlg(IS_DOSAN);
	}

	void Awake()
	{
		RailBank = Quaternion.identity;
		WheelFlg.Init();
	}

	/// <summary>
	/// Places the follower WheelLength behind in the travel direction: with Dir 1 that is
	/// GetRailPos(-WheelLength), walking back through Prev rails; with Dir -1 it walks forward.
	/// </summary>
	void ChkBackWheel()
	{
		if (PrevWheel == null) return;
		
		RailPos p = GetRailPos(-(WheelLength * Dir));

		PrevWheel.SetRailPos(p.r, p.p);
	}

	/// <summary>
	/// A wheel with no rail takes its parent's rail at the parent's offset minus WheelLength * Dir
	/// and retries. The bank is recomputed only while moving or when abs forces it.
	/// </summary>
	public void UpdatePos(bool abs)
	{
		if (NowRail == null)
		{
			if (ParentWheel != null)
			{
				SetRailPos(ParentWheel.NowRail, ParentWheel.WheelPos.localPosition.z - (WheelLength * Dir));
				UpdatePos(abs);
			}
			return;
		}
		ChkNextRail();
		ChkRailPos();

		if (Add.z != 0 || abs)
		{
			MathRailPer();
		}
		
		// The object snaps to the current rail's origin and faces the next rail; the in-rail
		// offset lives in WheelPos.
		transform.position = NowRail.transform.position;

		if (NextRail != null)
		{
			transform.LookAt(NextRail.transform.position);
		}

		if (PrevWheel != null)
		{
			PrevWheel.UpdatePos(abs);
		}
		
		if (ParentWheel != null)
		{
			mMatCenter.Math(RailBank);
		}
		
		

	}

	/// <summary>
	/// RailPosPer is the fraction along the segment: z 3 on a 10-long rail gives 0.3 going forward;
	/// when IsBack it is measured on NextRail and flipped to 0.7.
	/// </summary>
	void MathRailPer()
	{
		if (NowRail != null)
		{
			if (IsBack)
			{
				if (NextRail == null)
				{
					return;
				}
				RailPosPer = WheelPos.localPosition.z / NextRail.Length;
				RailPosPer = 1 - RailPosPer;
			}
			else
			{
				RailPosPer = WheelPos.localPosition.z / NowRail.Length;
			}
		}

		if (NextRail == null) return;

		RailBank = Quaternion.Lerp(NowRail.transform.rotation, NextRail.transform.rotation, RailPosPer);
	}

	/// <summary>
	/// Copies rail links, offset, fraction and transform only; Dir, flags and RailBank on w are
	/// left as they were.
	/// </summary>
	public void CopyPos(ref TrainWheel w)
	{
		w.NowRail = NowRail;
		w.NextRail = NextRail;
		w.WheelPos.localPosition = WheelPos.localPosition;
		w.RailPosPer = RailPosPer;

		w.transform.position = transform.position;
		w.transform.rotation = transform.rotation;

	}

	/// <summary>
	/// Runs only when no next rail is set and takes the first entry. Dir &gt; 0 with Add.z &gt;= 0
	/// takes Next, with Add.z &lt; 0 takes Prev; Dir &lt;= 0 swaps these, and Add.z of 0 counts as
	/// forward.
	/// </summary>
	void ChkNextRail()
	{

		if (NextRail == null)
		{
			if (Dir > 0)		// 上り時の処理
			{
				if (Add.z >= 0)
				{
					if (NowRail.Next != null && NowRail.Next.Count > 0)
					{
						NextRail = NowRail.Next[0];
					}
				}
				else if (Add.z <= 0)
				{
					if (NowRail.Prev != null && NowRail.Prev.Count > 0)
					{
						NextRail = NowRail.Prev[0];
					}
				}
			}
			else                // 下り時の処理
			{
				if (Add.z >= 0)
				{
					if (NowRail.Prev != null && NowRail.Prev.Count > 0)
					{
						NextRail = NowRail.Prev[0];
					}
				}
				else if (Add.z <= 0)
				{
					if (NowRail.Next != null && NowRail.Next.Count > 0)
					{
						NextRail = NowRail.Next[0];
					}
				}
			}
		}
	}




	/// <summary>
	/// Carries offset overflow onto following rails, recursing so one large step can cross several
	/// short rails; a stopped wheel is skipped until SetRailPos clears WheeleStop.
	/// </summary>
	void ChkRailPos()
	{
		if (WheeleStop) return;
		if (IsBack)
		{
			// Going back, the limit is NextRail's length; past it the wheel moves onto NextRail
			// with the remainder, or stops at offset 0 when no further rail exists.
			if (NextRail == null || WheelPos.localPosition.z >= NextRail.Length)
			{
				if (NextRail != null)
				{
					NowRail = NextRail;
					NextRail = null;
				}
				else
				{
					NextRail = null;
					WheelPos.localPosition = Vector3.zero;
					WheeleStop = true;
					return;
				}

				ChkNextRail();

				if (NextRail == null)
				{
					WheelPos.localPosition = Vector3.zero;
					WheeleStop = true;
					return;
				}

				_pos.z = WheelPos.localPosition.z - NowRail.Length;
				WheelPos.localPosition = _pos;
				ChkRailPos();
			}
		}
		else
		{
			// Forward with Dir > 0 the limit is the current rail's length; with Dir <= 0 it is
			// NextRail's, and the wheel stops if NextRail has no Prev.
			if (Dir > 0)
			{
				len = NowRail.Length;
			}
			else
			{
				if (NextRail == null || NextRail.Prev == null || NextRail.Prev.Count <= 0)
				{
					WheeleStop = true;
					return;
				}
				len = NextRail.Length;
			}

			if (WheelPos.localPosition.z >= len)
			{
				if (NextRail != null)
				{
					// 終点に到着時の処理
					if (NextRail.Next == null || NextRail.Next.Count <= 0)
					{
						WheeleStop = true;
						_pos.z = len;
						WheelPos.localPosition = _pos;
						return;
					}

					// The remainder carries over: limit 10 and z 12.5 leave 2.5 on the new rail.
					_pos.z = WheelPos.localPosition.z - len;
					WheelPos.localPosition = _pos;

					NowRail = NextRail;
					NextRail = null;
				}
				else
				{
					NextRail = null;
					_pos.z = len;
					WheelPos.localPosition = _pos;

					WheeleStop = true;
					return;
				}

				ChkNextRail();

				if (NextRail == null)
				{
					WheelPos.localPosition = Vector3.zero;
					WheeleStop = true;
					return;
				}
				ChkRailPos();
			}
		}
	}

	public void SetRailPos(RailPos r)
	{
		SetRailPos(r.r, r.p);
	}

	/// <summary>
	/// A negative pos is first resolved backwards from offset 0 of r: -3 with a 10-long Prev rail
	/// gives offset 7 on that rail. Followers are then placed behind this wheel.
	/// </summary>
	public void SetRailPos(RailLine r, float pos)
	{
		NowRail = r;
		if (pos < 0)
		{
			WheelPos.localPosition = Vector3.zero;
			RailPos p = GetRailPos(pos);

			NowRail = p.r;
			pos = p.p;


		}
		NextRail = null;
		_pos.z = pos;
		WheelPos.localPosition = _pos;
		WheeleStop = false;

		// 後ろに下がる時の処理
		if (pos >= 0)
		{
			// A tiny Add.z seeds the sign that ChkNextRail reads to choose between Next and Prev.
			Add.z = 0.0001f;
			IsBack = false;
		}
		else
		{
			Add.z = -0.0001f;
			IsBack = true;
			if (NowRail.Next != null && NowRail.Next.Count > 0)
			{
				NowRail = NowRail.Next[0];
			}
		}

		Old_Add = Add.z;

		ChkNextRail();
		ChkRailPos();

		if (PrevWheel != null)
		{
			ChkBackWheel();
			UpdatePos(true);
		}

	}

	/// <summary>
	/// A wheel with a parent adopts the parent's stop state. IS_RETURN flips the step's sign, and
	/// while IS_DOSAN is set the step goes to DosanAdd. Only a wheel without ParentWheel calls
	/// UpdatePos.
	/// </summary>
	public void AddSpeed(float add)
	{

		if (ParentWheel != null)
		{
			WheeleStop = ParentWheel.WheeleStop;
		}
		if (WheeleStop) return;

		if (WheelFlg.ChkFlg(IS_RETURN))
		{
			Add.z = -add;
		}
		else
		{
			Add.z = add;
		}

		if (WheelFlg.ChkFlg(IS_DOSAN))
		{
			DosanAdd();
			return;
		}

		// A zero step still reaches followers and refreshes orientation, keeping a standing chain
		// aligned.
		if (Add.z == 0)
		{
			if (PrevWheel != null)
			{
				PrevWheel.AddSpeed(Add.z);
			}
			if (ParentWheel != null)
			{
				WheelPos.LookAt(ParentWheel.WheelPos.position);
			}
			if (ParentWheel == null)
			{
				UpdatePos(Add.z != 0);
			}
			return;
		}

		if (!WheeleStop)
		{
			WheelPos.localPosition += Add;

			// && binds tighter than ||, so forward checks the current rail's length and back
			// checks NextRail's. Clearing NextRail lets ChkNextRail pick the following rail before
			// ChkRailPos carries the overflow.
			if (!IsBack && WheelPos.localPosition.z >= NowRail.Length || IsBack && NextRail != null && WheelPos.localPosition.z >= NextRail.Length)
			{
				NextRail = null;
			}
		}
		Old_Add = Add.z;
		if (PrevWheel != null)
		{
			PrevWheel.AddSpeed(Add.z);
		}

		if (ParentWheel != null)
		{
			WheelPos.LookAt(ParentWheel.WheelPos.position);
		}

		if (ParentWheel == null)
		{
			UpdatePos(Add.z != 0);
		}
	}


	/// <summary>
	/// Counts distance along the DosanLine instead of the rails: from MoveLength 0 with Length 20
	/// and steps of 0.5, the flag clears after 40 calls and rail movement resumes.
	/// </summary>
	void DosanAdd()
	{
		mDosanLine.MoveLength += Add.z;
		if (mDosanLine.MoveLength >= mDosanLine.Length)
		{
			DisableDosan();
		}
	}

	/// <summary>
	/// A child defers to its parent; a lead wheel with a follower returns the rotation halfway
	/// between both banks.
	/// </summary>
	public Quaternion GetCenterRot()
	{
		if (ParentWheel != null)
		{
			return (ParentWheel.GetCenterRot());
		}

		if (PrevWheel != null)
		{
			return (Quaternion.Lerp(RailBank, PrevWheel.RailBank, 0.5f));
		}


		return (RailBank);
	}

	public Vector3 GetWheelPos()
	{
		return (WheelPos.position);
	}

	public Vector3 GetUp()
	{
		if (NowRail != null)
		{
			return (NowRail.transform.up);
		}

		return (Vector3.up);
	}

	public void InitRailBank()
	{
		RailBank = Quaternion.identity;

		if (PrevWheel != null)
		{
			PrevWheel.InitRailBank();
		}
	}

	/// <summary>
	/// A child forwards to its parent, so the chain is placed from its lead wheel.
	/// </summary>
	public void InitRailPos(RailPos r)
	{
		if (ParentWheel != null)
		{
			ParentWheel.InitRailPos(r);
			return;
		}
		// Dirが下り線の場合の処理
		if (Dir < 0)
		{
			// Going the other way, position 0 is taken as the far end of the rail before it (the
			// track's last line, with none after it, stays).
			if (r.p == 0)
			{
				r.p = r.r.Length;
				r.r = r.r.Next.Count > 0 && r.r.Next[0] != null ? r.r.Next[0] : r.r;
			}
		}

		if (r.p < 0)
		{
			NowRail = r.r;
			r = GetRailPos(r.p);
			Debug.LogError("!!?");
		}
		NextRail = null;
		NowRail = r.r;
		_pos.z = r.p;
		WheelPos.localPosition = _pos;

		ChkNextRail();
		ChkRailPos();

		// The follower is set behind, and the chain is refreshed with a forced bank update; unless
		// CamTargetFlg is set, the track is reset and Old_Add is cleared here and on the next
		// wheel.
		ChkBackWheel();

		UpdatePos(true);

		if (CamTargetFlg) return;

		ParentTrack.AddTrack(0, 0, true);
		Old_Add = 0;


		if (PrevWheel != null)
		{
			PrevWheel.Old_Add = 0;
		}
	}

	/// <summary>
	/// add 0 returns the current spot; a positive add walks forward from z * Dir, a negative one
	/// walks back from z: z 4 and add -6 give -2, which becomes 8 on a 10-long Prev rail.
	/// </summary>
	public RailPos GetRailPos(float add)
	{
		if (ret == null)
		{
			ret = new RailPos();
		}
		if (add == 0)
		{
			ret.r = NowRail;
			ret.p = WheelPos.localPosition.z;
			return (ret);
		}

		if (add > 0)
		{
			return (GetNext(NowRail, WheelPos.localPosition.z * Dir + add));
		}
		return (GetPrev(NowRail, WheelPos.localPosition.z + add));
	}

	/// <summary>
	/// Subtracts each full rail length and moves to Next[0] until the remainder fits; with no
	/// further rail it clamps to the rail's end.
	/// </summary>
	public RailPos GetNext(RailLine r, float add)
	{
		if (ret == null)
		{
			ret = new RailPos();
		}
		if (add >= r.Length)
		{
			add -= r.Length;
			if (r.Next.Count > 0 && r.Next[0] != null)
			{
				return (GetNext(r.Next[0], add));
			}
			else
			{
				ret.r = r;
				ret.p = r.Length;


				if (Dir < 0)
				{
					// (レールの長さ - インデックス) = 反対のインデックス
					float m = ret.r.Length - ret.p;
					ret.r = ret.r.Next.Count > 0 && ret.r.Next[0] != null ? ret.r.Next[0] : ret.r;
					ret.p = m;
				}
				return (ret);

			}
		}

		ret.r = r;
		ret.p = add;

		// For Dir < 0 the result is mirrored: offset 3 on a 10-long rail becomes 7, placed on
		// Next[0] when one exists.
		if (Dir < 0)
		{
			// (レールの長さ - インデックス) = 反対のインデックス
			float m = ret.r.Length - ret.p;
			ret.r = ret.r.Next.Count > 0 && ret.r.Next[0] != null ? ret.r.Next[0] : ret.r;
			ret.p = m;
		}

		return (ret);
	}

	/// <summary>
	/// Walks back, adding each Prev[0] length until the offset is positive. Exactly 0 also steps
	/// back, so the start of r is given as the end of Prev[0]; with no Prev it clamps to 0.
	/// </summary>
	public RailPos GetPrev(RailLine r, float add)
	{
		if (ret == null)
		{
			ret = new RailPos();
		}
		if (r == null)
		{
			Debug.LogError("GetPrev Err!!" + r + " " + (r != null ? r.Prev.Count : 0));
			return (null);
		}
		if (add <= 0)
		{
			if (r.Prev.Count > 0 && r.Prev[0] != null)
			{
				add += r.Prev[0].Length;
				return (GetPrev(r.Prev[0], add));
			}
			else
			{
				Debug.Log("GetPrev Null!!");
				ret.r = r;
				ret.p = 0;
				return (ret);
			}
		}

		ret.r = r;
		ret.p = add;

		return (ret);
	}

	public float GetCarb_Y()
	{
		if (NowRail == null || NowRail.Parent == null)
		{
			Debug.LogError("GetRailCurv Err!!");
			return 0;
		}

		return (NowRail.Parent.JointDir.y);
	}



	public void EnableDosan(int dosan_data_no, Vector3 start_pos, Vector3 end_pos)
	{
		mDosanLine.Create();
		mDosanLine.DataNo = dosan_data_no;
		mDosanLine.StartPos.position = start_pos;
		mDosanLine.EndPos.position = end_pos;
		mDosanLine.StartPos.LookAt(end_pos);

		// The straight distance: start (0,0,0) and end (3,4,0) give 5, which DosanAdd counts
		// toward.
		mDosanLine.Length = Vector3.Distance(start_pos, end_pos);

		WheelFlg.SetFlg(IS_DOSAN, true);
	}
	private void DisableDosan()
	{
		WheelFlg.SetFlg(IS_DOSAN, false);
	}
}
