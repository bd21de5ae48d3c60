/*
 * Drives one track unit of a train body. Each step, AddTrack advances its front wheel by a speed,
 * corrects that speed with a length checker against the parent track or target, sets a clash
 * level, and then turns the centre transforms toward the parent track. TrackUpdate then tilts the
 * wheels by bank and, when the model is active and this is not a drift track, drives the fire
 * meshes and audio volumes from the m_FireFlg bits. Tracks form a chain through ParentTrack and
 * BackTrack: InitRailPos climbs to the head track, and ResetBackTrack places the back track
 * BackTrackLength behind along the rail. A track linked by SetCopyTrack skips AddTrack,
 * TrackUpdate and model reparenting until DisCopyTrack.
 */
using UnityEngine;

public class TrainTrack : MonoBehaviour {
    public TrainBody    ParentBody;
    public int          TrackIndex;
    public Transform    BasePos;       //ライン移動時のロープ用
    public TrainWheel   FrontWheel;
    public TrainTrack   ParentTrack;
    public TrainTrack   BackTrack;
    public Transform    RW, LW;
    public Transform    OutBone, LWPos, RWPos, tR;
    public float        RailW;
    public Transform    Rot, BodyPos;
    public Transform    JumpYOffset;
    public Transform    JointPos, TrackJump, TrackJumpRot;
    public Transform    G_Suspension;
    public GameObject   MdlTree;
    public float        MathTrackLength;
    public float        BackTrackLength = 26.4f;
    public GameObject   CenterRot, CenterPos, FrontTrackPos;
    public float        CenterOffset;
    public MeshCollider DriftFR, DriftFL, DriftBR, DriftBL;
    public AudioSource  HurangeSound;
    public AudioSource  BrakeSound;
    public AudioSource  BodySound;
    public GameObject   TrackHightObject;
    public float        TrackHight;
    public bool         IsDriftTrack;
    public bool         IsLineChange;

    public TrackMdlData mTrackMdlData;

    /// <summary>
    /// Bits 1 to 8 are the side fire flags. UpdateFireUV tests mesh i against 1 &lt;&lt; i, so
    /// FireMesh[0] pairs with FIRE_FLG_L0 and FireMesh[3] with FIRE_FLG_R1.
    /// </summary>
    public const ulong FIRE_FLG_NONE = 0;
    public const ulong FIRE_FLG_L0   = 1;
    public const ulong FIRE_FLG_L1   = 2;
    public const ulong FIRE_FLG_R0   = 4;
    public const ulong FIRE_FLG_R1   = 8;

    /// <summary>
    /// Bits 16 to 128 are read here only by BrakeSoundUpdate. While any of them is set, the brake
    /// volume follows speed.
    /// </summary>
    public const ulong B_FIRE_L0     = 16;
    public const ulong B_FIRE_L1     = 32;
    public const ulong B_FIRE_R0     = 64;
    public const ulong B_FIRE_R1     = 128;

    private float       mRailLv;

    /// <summary>
    /// LWPos and tR move to -w and RWPos moves to +2w. For example, w = 0.5 gives -0.5 and 1.0.
    /// </summary>
    public void SetRailW(float w) {
        LWPos.localPosition = new Vector3(-w, 0, 0);
        RWPos.localPosition = new Vector3(w * 2, 0, 0);
        tR.localPosition    = new Vector3(-w, 0, 0);
    }

    /// <summary>
    /// TrackJump is raised by y and JumpYOffset is lowered by the same amount. local_pos is only
    /// changed here, so its x and z stay zero. For example, y = 0.3 gives +0.3 and -0.3.
    /// </summary>
    public void SetJump(float y) {
        local_pos.y = y;
        TrackJump.localPosition = local_pos;
        local_pos.y = -y;
        JumpYOffset.localPosition = local_pos;
    }

    /// <summary>
    /// No volume is set here. HurangeSoundUpdate and BrakeSoundUpdate set it on the next
    /// FireUpdate.
    /// </summary>
    public void SetSound(AudioClip hurange_se, AudioClip breake_se) {
        HurangeSound.clip   = hurange_se;
        BrakeSound.clip     = breake_se;

        HurangeSound.Play();
        BrakeSound.Play();
    }

    /// <summary>
    /// Holds the speed given to the front wheel in the last AddTrack, including the length
    /// correction. TrackUpdate copies it into SpeedABS for the brake volume.
    /// </summary>
    public float   TrackAddSpeed;
    private float   SpeedABS;
    /// <summary>
    /// Fire intensity chosen by UpdateFireUV. It is capped at 2 before a mesh is drawn and clamped
    /// to 0..1 for the Hurange volume.
    /// </summary>
    public float   m_Fire_Per;
    public float   m_Fire_XY_Per;
    public ulong    m_FireFlg;

    public bool     ResetBackTrackPos = false;
    public bool     InitCenterFlg = false;
    /// <summary>
    /// Set by GetMathTrackLength so the length is worked out once. AddTrack clears it, and returns
    /// early one time if it was already set.
    /// </summary>
    private bool    IsMath = false;

    public TrainTrack CopyParentTrack;
    public TrainTrack CopyChildTrack;
    public Transform OldParent;

    /// <summary>
    /// The parent records this track as its CopyChildTrack, and BodyPos's current parent is saved
    /// for DisCopyTrack. BackTrack is pointed at the copy parent so the chain behind continues from
    /// it. While CopyParentTrack is set, InitRailPos copies wheel positions from it.
    /// </summary>
    public void SetCopyTrack(TrainTrack parent) {
        CopyParentTrack = parent;
        CopyParentTrack.CopyChildTrack = this;
        OldParent = BodyPos.parent;
        cGameMgr.Instance.InitTransform(CopyParentTrack.BodyPos, BodyPos);
        if (BackTrack != null) {
            BackTrack.ParentTrack = CopyParentTrack;
        }
    }

    /// <summary>
    /// Undoes SetCopyTrack, passing the saved OldParent back to InitTransform. It returns at once
    /// when no copy is set, so a second call does nothing.
    /// </summary>
    public void DisCopyTrack() {
        if (CopyParentTrack == null) {
            return;
        }
        CopyParentTrack.CopyChildTrack = null;
        CopyParentTrack = null;
        cGameMgr.Instance.InitTransform(OldParent, BodyPos);
        if (BackTrack != null) {
            BackTrack.ParentTrack = this;
        }
    }

	private Vector3		local_pos = Vector3.zero;
	public Vector3		center_pos = Vector3.zero;
	/// <summary>
	/// Travel direction sign. A negative value marks the wheels as going back and flips the rail
	/// offset in ResetBackTrack: Dir = -1 looks +BackTrackLength along the rail.
	/// </summary>
	public int			Dir = 1;
	/// <summary>
	/// Limit on the per-step correction in AddTrack, which clamps len_add to ±len_sub. Both checker
	/// setup methods reset it to 1.
	/// </summary>
	public float		len_sub = 1;

	/// <summary>
	/// Keeps the last blended rotation when there is no ParentTrack, because UpdateCenterPos
	/// refreshes it only when a parent exists.
	/// </summary>
	private	Quaternion	rot_z = Quaternion.identity;

    public TrainTrack MyDriftTrack;
    
    public LengthChecker mLengthChecker;

    /// <summary>
    /// Sets up a type 0 checker measuring from target, with length len and allowance 0.001. Only a
    /// newly created checker is anchored under FW_Pos; an existing one keeps its anchor.
    /// </summary>
    public void CreateBodyLengthChecker(float len, Transform target) {
        len_sub = 1;
        if (mLengthChecker == null) {
            mLengthChecker              = Instantiate(cGameMgr.Instance.LenChkPrefab);
            cGameMgr.Instance.InitTransform(FrontWheel.FW_Pos, mLengthChecker.transform);
        }
        mLengthChecker.CheckerType      = 0;
        mLengthChecker.gameObject.SetActive(false);
        mLengthChecker.SetLength(len);
        mLengthChecker.SetAllowance(0.001f);
        mLengthChecker.SubPer           = 0.1f;
        mLengthChecker.Target_From      = target;
    }

    /// <summary>
    /// Type 1 checker that keeps BackTrackLength from the parent track's BodyPos. With no
    /// ParentTrack, Target_From keeps its earlier value.
    /// </summary>
    public void CreateTrackLengthChecker() {
        len_sub = 1;
        if (mLengthChecker == null) {
            mLengthChecker              = Instantiate(cGameMgr.Instance.LenChkPrefab);
            cGameMgr.Instance.InitTransform(BodyPos, mLengthChecker.transform);
        }
        mLengthChecker.CheckerType      = 1;
        mLengthChecker.gameObject.SetActive(false);
        mLengthChecker.SetLength(BackTrackLength);
        mLengthChecker.SetAllowance(0.001f);
        mLengthChecker.SubPer           = 0.1f;
        if (ParentTrack != null) {
            mLengthChecker.Target_From      = ParentTrack.BodyPos;
        }
    }
    /// <summary>
    /// Call after changing BackTrackLength. It needs a checker from one of the create methods.
    /// </summary>
    public void UpdateLengthCheckerLength() {
        mLengthChecker.SetLength(BackTrackLength);
    }


    /// <summary>
    /// Copies type, length, allowance and SubPer from p, and re-anchors this checker by type. The
    /// target transforms are not copied. Does nothing if either track lacks a checker.
    /// </summary>
    public void CopyTrackLengthChecker(TrainTrack p) {
        if (p.mLengthChecker == null || mLengthChecker == null) {
            return;
        }
        mLengthChecker.CheckerType          = p.mLengthChecker.CheckerType;
        if (mLengthChecker.CheckerType      == 0) {
            cGameMgr.Instance.InitTransform(FrontWheel.FW_Pos, mLengthChecker.transform);
        } else if (mLengthChecker.CheckerType == 1) {
            cGameMgr.Instance.InitTransform(BodyPos, mLengthChecker.transform);
        }
        mLengthChecker.SetLength(p.mLengthChecker.Length);
        mLengthChecker.SetAllowance(p.mLengthChecker.Allowance);
        mLengthChecker.SubPer               = p.mLengthChecker.SubPer;
    }

    /// <summary>
    /// Both ChangeToFrom and ChangeToTarget need an existing checker. Passing null also zeroes
    /// TargetPer.
    /// </summary>
    public void ChangeToFrom(Transform p) {
        mLengthChecker.Target_From = p;
        if (p == null) {
            mLengthChecker.TargetPer.Set(0.0f);
        }
    }
    public void ChangeToTarget(Transform p) {
        mLengthChecker.Target_To = p;
        if (p == null) {
            mLengthChecker.TargetPer.Set(0.0f);
        }
    }

    public void ChangeDir(int dir) {
		Dir = dir;
		FrontWheel.ChangeDir(dir);
	}

	/// <summary>
	/// TrackHight is read first because ChangeTrackMdlParent lowers the model by -TrackHight.
	/// </summary>
	void Awake() {
        TrackHight = TrackHightObject.transform.localPosition.y;
        InitCenterPos();

        HurangeSoundUpdate();
        BrakeSoundUpdate();
    }

    /// <summary>
    /// Returns CenterRot to BodyPos's origin with no rotation, undoing the LookAt turns from
    /// AddTrack and ChangePosCenter.
    /// </summary>
    public void InitCenterPos() {
        InitCenterFlg                                   = false;
		CenterRot.transform.parent                      = BodyPos;
		CenterRot.transform.localPosition               = Vector3.zero;
		CenterRot.transform.localRotation               = Quaternion.identity;
	}

    public void InitRailBank() {
        if ( FrontWheel != null ) {
            FrontWheel.InitRailBank();
        }
    }

    public float   len_add   = 0.0f;
	public int	    ClashLv = 0;

    private float _tracklen;
    public float TrackOffset;
    private float wheel_bank;

    /// <summary>
    /// The is_abs argument forces the wheel and checker step even at zero speed, as ResetBackTrack
    /// does. Example: with LenPer 1.05, speed 2 and FramePer 1, len_add = 0.05 * 2 * 1 = 0.1. That
    /// is within len_sub 1, so the wheel gets 2 + 0.1 and TrackAddSpeed becomes 2.1.
    /// </summary>
    public void AddTrack(float update_frame, float spd, bool is_abs) {
		// A copied track returns right after this line, so its ClashLv stays 0.
		ClashLv = 0;

        if (CopyParentTrack != null) {
            return;
        }

        TrackAddSpeed = spd;
		if (TrackAddSpeed != 0.0f || is_abs) {
			if (FrontWheel != null) {
				FrontWheel.IsBack = (Dir<0);
				FrontWheel.AddSpeed(TrackAddSpeed);
			}
			if (mLengthChecker != null) {
				// ボギー間、ボディ間の長さチェック
				mLengthChecker.Chk(update_frame);
				// The speed is only corrected when the difference exceeds the allowance in either
				// direction.
				if (mLengthChecker.SubLength > mLengthChecker.Allowance || mLengthChecker.SubLength < -mLengthChecker.Allowance) {
                    len_add = (mLengthChecker.LenPer - 1) * TrackAddSpeed * cGameMgr.Instance.FramePer;
					if (len_add < -len_sub)			 len_add = -len_sub;
					if (len_add > len_sub)			 len_add = len_sub;
					FrontWheel.AddSpeed(len_add);
					TrackAddSpeed += len_add;
				}
			}
		}

		// ClashLv becomes 1 past OffLength. It becomes 2, with ToFly, past ClashLength on any
		// track except index 0. Level 2 overwrites 1.
		if (ParentBody != null && mLengthChecker != null) {
			// ダメージ扱いにならないチェック
			if (mLengthChecker.SubLength > ParentBody.mOrgInfo.OffLength || mLengthChecker.SubLength < -ParentBody.mOrgInfo.OffLength) {
				ClashLv = 1;
			}

            if (TrackIndex > 0) {
                // クラッシュ扱いチェック
                if (mLengthChecker.SubLength > ParentBody.mOrgInfo.ClashLength || mLengthChecker.SubLength < -ParentBody.mOrgInfo.ClashLength) {
                    ParentBody.ToFly();
					ClashLv = 2;
				}
			}
		}

		// Drift tracks skip the orientation step. So does a step in which ChangePosCenter has
		// already turned the centre; that case clears IsMath for the next call.
		if (IsDriftTrack) {
			return;
		}

		if (IsMath) {
			IsMath = false;
			return;
		}

		// Rot is set first because UpdateCenterPos blends it with the parent's Rot.
		Rot.rotation				= FrontWheel.GetCenterRot();
		if (ParentTrack != null) {
	        CenterRot.transform.LookAt(ParentTrack.BodyPos.position);
		    UpdateCenterPos();
		}
        IsMath = false;
	}

	/// <summary>
	/// Clamps TargetLength into [Length - 0.1, Length]. For example, Length 26.4 and TargetLength
	/// 25 give 26.3.
	/// </summary>
	private void GetMathTrackLength() {
		if (IsMath) {
			// すでに算出済み
			return;
		}
		IsMath              = true;
		MathTrackLength     = mLengthChecker.TargetLength;

		if (MathTrackLength > mLengthChecker.Length) {
			MathTrackLength = mLengthChecker.Length;
		}
		if (MathTrackLength < mLengthChecker.Length - 0.1f) {
			MathTrackLength = mLengthChecker.Length - 0.1f;
		}
	}

	/// <summary>
	/// Leaves IsMath set, so the next AddTrack returns before overwriting this orientation.
	/// </summary>
	public void ChangePosCenter(Vector3 to) {
		GetMathTrackLength();
		CenterRot.transform.LookAt(to);
		UpdateCenterPos();
	}

	/// <summary>
	/// When IsMath is already set, this returns the cached _tracklen from an earlier call.
	/// Otherwise it is half the clamped length plus TrackOffset: 26.4 with offset 0 gives 13.2.
	/// </summary>
	public float GetTrackLength() {
		if (!IsMath) {
			// 内部計算時以外は随時計算
			GetMathTrackLength();
            _tracklen = MathTrackLength * 0.5f + TrackOffset;
		}
		return _tracklen;
	}

    /// <summary>
    /// Only the z angle is replaced, so the x and y from LookAt stay. CenterPos and FrontTrackPos
    /// are placed GetTrackLength along local z.
    /// </summary>
    private void UpdateCenterPos() {
		if (ParentTrack != null) {
			rot_z					= Quaternion.Lerp(Rot.localRotation, ParentTrack.Rot.localRotation, 0.5f);
		}
		CenterRot.transform.localRotation	= Quaternion.Euler (
			CenterRot.transform.localRotation.eulerAngles.x,
			CenterRot.transform.localRotation.eulerAngles.y,
			rot_z.z - Rot.localRotation.z
		);

		center_pos.z				= GetTrackLength();

		// 位置
		CenterPos.transform.localPosition	= center_pos;
		FrontTrackPos.transform.localPosition = center_pos;
	}

	/// <summary>
	/// Run after AddTrack, because SpeedABS is taken from the TrackAddSpeed that AddTrack produced.
	/// </summary>
	public void TrackUpdate(float update_frame, bool is_fire_update = true) {
        if (CopyParentTrack != null) {
            return;
        }
        SpeedABS = TrackAddSpeed;

        if (ParentBody != null) {
            wheel_bank = ParentBody.m_WheelBank.Get();

            // Only one wheel is tilted, by -wheel_bank. With the one-drift-false flag,
            // 1WHEEL_DRIFT_L picks RW and otherwise LW is picked. Without that flag, a negative
            // bank tilts LW and a positive bank tilts RW: bank -10 turns LW to +10 degrees z.
            if (wheel_bank != 0) {
                if (ParentBody.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_ONE_DRIFT_FALSE)) {
                    if (ParentBody.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L)) {
                        RW.localRotation = Quaternion.Euler(0, 0, -wheel_bank);
                        LW.localRotation = Quaternion.Euler(Vector3.zero);
                    } else {
                        LW.localRotation = Quaternion.Euler(0, 0, -wheel_bank);
                        RW.localRotation = Quaternion.Euler(Vector3.zero);
                    }
                }
                else if (-wheel_bank > 0) {
                    LW.localRotation = Quaternion.Euler(0, 0, -wheel_bank);
                    RW.localRotation = Quaternion.Euler(Vector3.zero);
                } else {
                    RW.localRotation = Quaternion.Euler(0, 0, -wheel_bank);
                    LW.localRotation = Quaternion.Euler(Vector3.zero);
                }
            } else {
                RW.localRotation = Quaternion.identity;
                LW.localRotation = Quaternion.identity;
            }
        }

        // Fire and sound are skipped for an inactive model tree, for a drift track, or when
        // is_fire_update is false.
        if (!MdlTree.activeInHierarchy) {
            return;
        }

		if (IsDriftTrack) {
			return;
		}

        if (is_fire_update) {
            FireUpdate(update_frame);
        }
	}

    /// <summary>
    /// UV runs first so the volumes below use the new m_Fire_Per.
    /// </summary>
    private void FireUpdate(float update_frame) {
        UpdateFireUV(update_frame);
        HurangeSoundUpdate();
        BrakeSoundUpdate();
        if (BodySound.isActiveAndEnabled) {
            BodySound.volume = cGameMgr.Instance.SoundVol();
        }
    }

    /// <summary>
    /// Restarts the sound if it stopped. The volume is m_Fire_Per clamped to 0..1 times the global
    /// volume: m_Fire_Per 1.5 gives the full SoundVol.
    /// </summary>
    private void HurangeSoundUpdate() {
        if (HurangeSound == null) {
            return;
        }
        if (!HurangeSound.isActiveAndEnabled) {
            return;
        }
        if (IsDriftTrack) {
            return;
        }
        if (!HurangeSound.isPlaying) {
            HurangeSound.Play();
        }
        HurangeSound.volume = Mathf.Clamp(m_Fire_Per, 0, 1) * cGameMgr.Instance.SoundVol();
    }

    /// <summary>
    /// SpeedABS is not made absolute here, so a negative speed clamps to volume 0.
    /// </summary>
    private void BrakeSoundUpdate() {
        if (BrakeSound == null) {
            return;
        }
        if (!BrakeSound.isActiveAndEnabled) {
            return;
        }
        if (IsDriftTrack) {
            return;
        }
        if (!BrakeSound.isPlaying) {
            BrakeSound.Play();
        }

        if (ChkFireFlg(B_FIRE_L0 | B_FIRE_L1 | B_FIRE_R0 | B_FIRE_R1)) {
            BrakeSound.volume = Mathf.Clamp(SpeedABS, 0, 1) * cGameMgr.Instance.SoundVol();
        } else {
            BrakeSound.volume = 0;
        }
    }

	/// <summary>
	/// Picks m_Fire_Per from speed by mode. Boost gives speed * 1.2 - 0.5, at least 0.5. Out-run
	/// gives speed * 1.1 - 1, at least 1. Otherwise it is speed - 1, at least 0, so speed 1.8 gives
	/// 0.8. The fit flags raise it to 1. Stop and one-drift-false override it with a random 1.7–2
	/// or 1.8–2.5, scaled down when speed * 1.1 is below 1, and set XY to 0.5; later checks win.
	/// </summary>
	private void UpdateFireUV(float t) {
		// 火花処理
        if (IsDriftTrack) {
            return;
        }
        if (ChkFireFlg(FIRE_FLG_L0 | FIRE_FLG_L1 | FIRE_FLG_R0 | FIRE_FLG_R1)) {
            m_Fire_Per      = 0;
            m_Fire_XY_Per   = 1.0f;

            if( ParentBody != null && ParentBody.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_BOOST) ) {
                m_Fire_Per      = ParentBody.GetSpeedNoTimeScale() * 1.2f - 0.5f;
                if( m_Fire_Per < 0.5f )		        m_Fire_Per	= 0.5f;
            }
            else if( ParentBody != null && ParentBody.IsOutRun() ) {
                m_Fire_Per      = ParentBody.GetSpeedNoTimeScale() * 1.1f - 1.0f;
                if( m_Fire_Per < 1.0f)		        m_Fire_Per	= 1.0f;
            }
            else {
                m_Fire_Per      = ParentBody.GetSpeedNoTimeScale() - 1;	// 1以下で出る
                if( m_Fire_Per < 0.0f)		        m_Fire_Per	= 0.0f;
            }

            if( ParentBody != null && ParentBody.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_FIT_L_FIRE, TrainBody.eTrailBtlFlg.eTBF_FIT_R_FIRE) && m_Fire_Per < 1) {
                m_Fire_Per      = 1f;
            }

            if( ParentBody != null && ParentBody.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_STOP)) {
                m_Fire_Per      = Random.Range(1.7f, 2f);
                if( ParentBody.GetSpeedNoTimeScale() * 1.1f < 1 ) {
                    m_Fire_Per *= ParentBody.GetSpeedNoTimeScale() * 1.1f;
                }
                m_Fire_XY_Per   = 0.5f;
            }
            
            if( ParentBody != null && ParentBody.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_ONE_DRIFT_FALSE) ) {
                m_Fire_Per      = Random.Range(1.8f, 2.5f);
                if( ParentBody.GetSpeedNoTimeScale() * 1.1f < 1 ) {
                    m_Fire_Per *= ParentBody.GetSpeedNoTimeScale() * 1.1f;
                }
                m_Fire_XY_Per   = 0.5f;
            }

            // Mesh i is drawn only while bit 1 << i is set and m_Fire_Per is positive. At zero or
            // below, every mesh is hidden and its bit is cleared.
            for (int i = 0; i < mTrackMdlData.FireMesh.Length; ++i) {
                if (m_Fire_Per <= 0) {
                    SetFireFlg((ulong)(1 << i), false);
                    mTrackMdlData.FireMesh[i].Hide();
                } else {
                    if (ChkFireFlg((ulong)(1 << i))) {
                        if (m_Fire_Per > 2) {
                            m_Fire_Per = 2;
                        }
                        if (m_Fire_XY_Per > 2) {
                            m_Fire_XY_Per =2;
                        }
                        mTrackMdlData.FireMesh[i].UpdateFire(t, m_Fire_Per, m_Fire_XY_Per);
                        mTrackMdlData.FireMesh[i].UpdateUV(cGameMgr.Instance.FireOffset);
                    } else {
                        mTrackMdlData.FireMesh[i].Hide();
                    }
                }
            }
        } else {
            // With no side flag set, the meshes are hidden once, when m_Fire_Per falls from
            // positive to 0. Later frames skip the loop.
            SetFireFlg(FIRE_FLG_L0 | FIRE_FLG_L1 | FIRE_FLG_R0 | FIRE_FLG_R1, false);
            if (m_Fire_Per > 0) {
                m_Fire_Per = 0;
                for (int i = 0; i < mTrackMdlData.FireMesh.Length; ++i) {
                    if (m_Fire_Per <= 0) {
                        SetFireFlg((ulong)(1 << i), false);
                        mTrackMdlData.FireMesh[i].Hide();
                    }
                }
            }
        }
	}

	/// <summary>
	/// A copy track copies both wheel positions from its copy parent. A track with a ParentTrack
	/// defers to the head of the chain. The head places its own wheel. The copy and head cases then
	/// run ResetBackTrack.
	/// </summary>
	public void InitRailPos(RailPos r) {
        if (CopyParentTrack != null) {
            CopyParentTrack.FrontWheel.CopyPos(ref FrontWheel);
            CopyParentTrack.FrontWheel.PrevWheel.CopyPos(ref FrontWheel.PrevWheel);
            ResetBackTrack();
            return;
        }
		if (ParentTrack != null) {
			ParentTrack.InitRailPos(r);
			return;
		}
		FrontWheel.InitRailPos(r);

        ResetBackTrack();
	}

    /// <summary>
    /// The back track's wheel goes BackTrackLength behind along the rail, -26.4 by default when Dir
    /// is 1. The zero-speed AddTrack then runs the checker and orientation once.
    /// </summary>
    private void ResetBackTrack() {
        if (ParentBody != null) {
            CenterOffset = ParentBody.BT.transform.localPosition.z + ParentBody.FT.transform.localPosition.z;
        } else {
            Debug.LogError("ParentBody Null!!");
        }

        if (BackTrack != null) {
            RailPos rail_pos = FrontWheel.GetRailPos(-BackTrackLength * Dir);
            if (rail_pos == null) {
                Debug.LogError("ResetBackTrack Err!!");
                return;
            }

            BackTrack.FrontWheel.SetRailPos(rail_pos.r, rail_pos.p);
            BackTrack.ParentTrack = this;
        }

        AddTrack(0, 0, true);
    }

    /// <summary>
    /// Unlike InitRailPos, this neither climbs to the parent nor resets the back track. It only
    /// clears pending z movement and direction on both wheels before placing the front wheel.
    /// </summary>
    public void ChangeRailPos(RailPos r) {
        FrontWheel.IsBack = (Dir < 0);
        FrontWheel.Add.z = 0;
        if (FrontWheel.PrevWheel != null) {
            FrontWheel.PrevWheel.IsBack = (Dir < 0);
            FrontWheel.PrevWheel.Add.z = 0;
        }
        FrontWheel.InitRailPos(r);
    }

    /// <summary>
    /// ResetTrackMdlParent returns the model under MdlTree and also zeroes BodyPos.
    /// </summary>
    public void ChangeTrackMdlParent(Transform t) {
        if (CopyParentTrack != null) {
            return;
        }
        if (mTrackMdlData != null) {
            mTrackMdlData.transform.parent = t;
            mTrackMdlData.transform.localPosition = new Vector3(0, -TrackHight, 0);
        }
    }

    public void ResetTrackMdlParent() {
        if (CopyParentTrack != null) {
            return;
        }
        if (mTrackMdlData != null) {
            mTrackMdlData.transform.parent = MdlTree.transform;
            mTrackMdlData.transform.localPosition = Vector3.zero;
            mTrackMdlData.transform.localRotation = Quaternion.identity;
        }
        BodyPos.transform.localPosition = Vector3.zero;
        BodyPos.transform.localRotation = Quaternion.identity;
    }

    public void InitFireFlg() {
        m_FireFlg = FIRE_FLG_NONE;
    }

    /// <summary>
    /// With b false, the given bits are cleared. Flags can be combined with |.
    /// </summary>
    public void SetFireFlg(ulong flg, bool b = true) {
        if (b) {
            m_FireFlg |= flg;
        } else {
            m_FireFlg &= ~flg;
        }
    }

    /// <summary>
    /// True when any of the given bits is set, not all of them. For example, m_FireFlg 2 checked
    /// with 1 | 2 gives true.
    /// </summary>
    public bool ChkFireFlg(ulong flg) {
        if ((m_FireFlg & flg) != 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// wheel_no 0 reads the front wheel's rail, and any other value reads the previous wheel's.
    /// Returns 0 when that wheel has no rail.
    /// </summary>
    public float GetCurv(int wheel_no) {
        if (wheel_no == 0) {
            if (FrontWheel.NowRail != null) {
                return FrontWheel.NowRail.Parent.JointDir.y;
            }
        } else {
            if (FrontWheel.PrevWheel.NowRail != null) {
                return FrontWheel.PrevWheel.NowRail.Parent.JointDir.y;
            }
        }
        return 0;
    }

    public float GetRailLv() {
        return mRailLv;
    }

    /// <summary>
    /// The update methods skip a sound whose object is inactive, so this also stops their volume
    /// changes.
    /// </summary>
    public void SetActiveSound(bool flg) {
        if (BodySound != null) {
            BodySound.gameObject.SetActive(flg);
        }
        if (HurangeSound != null) {
            HurangeSound.gameObject.SetActive(flg);
        }
        if (BrakeSound != null) {
            BrakeSound.gameObject.SetActive(flg);
        }
    }

    public void Huriko(int track_index, float hurikoangle) {
    }
}
