/*
 * Steers a CPU train relative to the player's train. Each UpdateCPURoot call measures the
 * ground-plane distance and which train leads in ChkLength, then CPU_Proc either sets pad bits or
 * sets a speed offset over the player's added speed, chosen by the CPU mode, and CPU_Input applies
 * the pad bits. ChangeCPUMode must run first so the distance and speed limits are loaded from the
 * CPU parameters.
 */
using UnityEngine;

public class CPURoot : MonoBehaviour {
	public TrainLength mTrainLength=null;
	public TrainOrg PlayerTrain=null,mCPUTrain=null;
	Ray mRay;
	RaycastHit HitPos=new RaycastHit();
	public Define.eTrainBtlPos mTrainPos;
	public float train_len=0;
	float speed;//速度
	/// <summary>
	/// Limit on the size of add_speed; SetSpdMax scales its input by 0.0185, so Init's 10 gives
	/// 0.185.
	/// </summary>
	cInter SpdMax=new cInter();
	Vector3 v=Vector3.zero;
	float max_spd;//最高速度
	float min_spd;//最低速度
	ulong cnt = 0;
	ulong old_cnt = 0;
	float org_length=0;
	float km;
	/// <summary>
	/// Carries over between frames so the in-band cases can decay it by 1% per call.
	/// </summary>
	float add_speed;
	float min_len, max_len;//最小距離
	public void SetSpdMax(float spd,float t) {
		SpdMax.Set(cInter.eInter.eAddSub,spd*0.0185f,t);
	}
	public void Init() {
		SetSpdMax(10f,0);
	}
	/// <summary>
	/// Skips when a train is missing, the player train has the sleep flag, CPU speed is scripted,
	/// or param[0] is not positive. ChkLength has to precede CPU_Proc since it sets train_len and
	/// mTrainPos, and CPU_Input consumes the cnt that CPU_Proc builds.
	/// </summary>
	public void UpdateCPURoot(float t) {
		if (PlayerTrain == null||mCPUTrain==null) {
			return;
		}
		if (PlayerTrain.mBtlTrain.ChkFlg(Define.TRAIN_PARAM_SLEEP)) {
			return;
		}
		if (mCPUTrain.mBtlTrain.IsScriptSpeed()) {
			return;
		}
		if (mCPUTrain.mBtlTrain.m_CPUProc.param[0] <= 0) {
			return;
		}
		SpdMax.UpDate(t);

		speed = mCPUTrain.GetSpeed();
		// While a brake target is set, the CPU only brakes; PAD_2 in old_cnt makes the next normal
		// frame release the brake once.
		if (mCPUTrain.mBtlTrain.m_CPUProc.IsCpuBreake()) {
			if (mCPUTrain.mBtlTrain.m_CPUProc.m_BreakeSpeed >= 0) {
				if (speed > mCPUTrain.mBtlTrain.m_CPUProc.m_BreakeSpeed) {
					old_cnt = Define.PAD_2;
				} else {
					// Target reached: it is cleared, but this frame still brakes and returns.
					mCPUTrain.mBtlTrain.m_CPUProc.SetCpuBreake(-1);
				}
				mCPUTrain.Breake(t,mCPUTrain.mBtlTrain.m_CPUProc.m_BreakeSpeed-0.2f);
				CPU_Wait(t);
				return;
			} else {
				mCPUTrain.mBtlTrain.m_CPUProc.SetCpuBreake(-1);
			}
		}
		ChkLength();
		// With no ray hit, decide by distance: the CPU counts as ahead when its nose is nearer the
		// player's front joint than the back joint, and train_len keeps the front-joint distance.
		if (mTrainPos == Define.eTrainBtlPos.eTP_Err) {
			train_len = Vector3.Distance(mCPUTrain.GetTopTrainBody().BodyTopPos.position, PlayerTrain.GetTopTrainBody().FJ.transform.position);
			float len = Vector3.Distance(mCPUTrain.GetTopTrainBody().BodyTopPos.position, PlayerTrain.GetTopTrainBody().BJ.transform.position);
			if (train_len < len) {
				mTrainPos = Define.eTrainBtlPos.eTP_TOP;
			} else {
				mTrainPos = Define.eTrainBtlPos.eTP_Btm;
			}
		}
		CPU_Proc(speed);
		CPU_Wait(t);
		CPU_Input(t);
	}
	public void ChangeOrgLength(float len) {
		org_length = len; 
	}
	/// <summary>
	/// The distance bands get an offset of the CPU train's length for eCPU_LENGTH_TOP, the player's
	/// for eCPU_LENGTH_BTM_SPEED, else 0; param[0..3] are min and max distance, then max and min
	/// speed compared with ToKm values.
	/// </summary>
	public void ChangeCPUMode() {
		if (mCPUTrain.mBtlTrain.m_CPUProc.m_CPU == Define.eCPU.eCPU_LENGTH_TOP) {
			ChangeOrgLength(mCPUTrain.GetOrgLength());
		} else if (mCPUTrain.mBtlTrain.m_CPUProc.m_CPU == Define.eCPU.eCPU_LENGTH_BTM_SPEED) {
			ChangeOrgLength(PlayerTrain.GetOrgLength());
		}else{
			ChangeOrgLength(0);
		}
		min_len = mCPUTrain.mBtlTrain.m_CPUProc.param[0];
		max_len = mCPUTrain.mBtlTrain.m_CPUProc.param[1];
		max_spd = mCPUTrain.mBtlTrain.m_CPUProc.param[2];
		min_spd = mCPUTrain.mBtlTrain.m_CPUProc.param[3];
	}
	void CPU_Proc(float speed) {
		km = cGameMgr.Instance.ToKm(speed);
		// cnt is rebuilt every frame with only PAD_1 (accelerate) set, so each bit lasts only for
		// the frame that sets it.
		cnt = Define.PAD_1;
		mCPUTrain.PlayerOrg = null;
		if ( mCPUTrain.mBtlTrain.m_CPUProc.m_CPU == Define.eCPU.eCPU_TOP ||  mCPUTrain.mBtlTrain.m_CPUProc.m_CPU == Define.eCPU.eCPU_LENGTH_TOP ) {
			if (mTrainPos == Define.eTrainBtlPos.eTP_TOP) {
				// While ahead: past org_length+min_len acceleration stops above max_spd, past
				// org_length+max_len it brakes via PAD_CPU_2, and 150 beyond that min_spd becomes
				// param[4], at least 60; closer than org_length+min_len it boosts via PAD_CPU_1.
				if (train_len > org_length + min_len) {
					if (km > max_spd) {
						cnt &= ~Define.PAD_1;
					}
					if (train_len > org_length + max_len) {
						cnt &= ~Define.PAD_1;
						cnt |= Define.PAD_CPU_2;
						if (train_len - 150 > org_length + max_len) {
							min_spd = mCPUTrain.mBtlTrain.m_CPUProc.param[4];
							if (min_spd < 60) {
								min_spd = 60;
							}
						}
					}
				} else if (train_len < org_length + min_len) {
					cnt |= Define.PAD_CPU_1;
				}
			} else if (mTrainPos == Define.eTrainBtlPos.eTP_Btm || mTrainPos == Define.eTrainBtlPos.eTP_Near) {
				cnt |= Define.PAD_CPU_1;
			}
		} else if ( mCPUTrain.mBtlTrain.m_CPUProc.m_CPU == Define.eCPU.eCPU_TOP_AND_SPEED) {
			if (mTrainPos == Define.eTrainBtlPos.eTP_TOP) {
				if (train_len < min_len) {
					// Ahead but too close: speed up by the gap over 120, capped at SpdMax; min_len
					// 300 and train_len 180 give 1, cut to 0.185 after Init.
					add_speed= (min_len - train_len) / 120;
					if (add_speed > SpdMax.Get()) {
						add_speed = SpdMax.Get();
					}
					mCPUTrain.mBtlTrain.SetAdd(PlayerTrain.mBtlTrain.GetAdd() + add_speed, 0);
					mCPUTrain.mBtlTrain.SetAddPer(PlayerTrain.mBtlTrain.GetAddPer(), 0.1f);
					mCPUTrain.mBtlTrain.m_SpeedUpFrame.MathChangeEnd(cInter.eInter.eAddSub, PlayerTrain.mBtlTrain.m_SpeedUpFrame.Get(), 0.5f, false);
				} else if (train_len < max_len) {
					mCPUTrain.PlayerOrg = PlayerTrain;
					add_speed *= 0.99f;
					mCPUTrain.mBtlTrain.SetAdd(PlayerTrain.mBtlTrain.GetAdd() + add_speed, 0);
					mCPUTrain.mBtlTrain.SetAddPer(PlayerTrain.mBtlTrain.GetAddPer(), 0.1f);
					mCPUTrain.mBtlTrain.m_SpeedUpFrame.MathChangeEnd(cInter.eInter.eAddSub, PlayerTrain.mBtlTrain.m_SpeedUpFrame.Get(), 0.5f, false);
				} else {
					mCPUTrain.PlayerOrg = PlayerTrain;
					// Too far ahead: the offset is negative, floored at -SpdMax, so the CPU drops
					// back.
					add_speed = (min_len - train_len) / 120;
					if (add_speed < -SpdMax.Get()) {
						add_speed = -SpdMax.Get();
					}
					mCPUTrain.mBtlTrain.SetAdd(PlayerTrain.mBtlTrain.GetAdd() + add_speed, 0);
					mCPUTrain.mBtlTrain.SetAddPer(PlayerTrain.mBtlTrain.GetAddPer(), 0.1f);
					mCPUTrain.mBtlTrain.m_SpeedUpFrame.MathChangeEnd(cInter.eInter.eAddSub, PlayerTrain.mBtlTrain.m_SpeedUpFrame.Get(), 0.5f, false);
				}
			} else if (mTrainPos == Define.eTrainBtlPos.eTP_Btm || mTrainPos == Define.eTrainBtlPos.eTP_Near) {
				// Behind or near: the offset grows with the gap, at least 0.1, capped at SpdMax
				// when near and twice that when behind; train_len 500 and min_len 300 give about
				// 1.67 before the cap.
				add_speed = (train_len - min_len) / 120;
				if (add_speed < 0.1f) {
					add_speed = 0.1f;
				}
				if (mTrainPos == Define.eTrainBtlPos.eTP_Near) {
					if (add_speed > SpdMax.Get()) {
						add_speed = SpdMax.Get();
					}
				} else if (add_speed > SpdMax.Get()*2) {
					add_speed = SpdMax.Get()*2;
				}
				mCPUTrain.mBtlTrain.SetAdd(PlayerTrain.mBtlTrain.GetAdd() + add_speed, 0);
				mCPUTrain.mBtlTrain.SetAddPer(PlayerTrain.mBtlTrain.GetAddPer(), 0.1f);
				mCPUTrain.mBtlTrain.m_SpeedUpFrame.MathChangeEnd(cInter.eInter.eAddSub, PlayerTrain.mBtlTrain.m_SpeedUpFrame.Get(), 0.5f, false);
			}
			if (cGameMgr.Instance.ToKm(mCPUTrain.GetSpeed()) < min_spd) {
				mCPUTrain.mBtlTrain.SetAdd(cGameMgr.Instance.DSpeed(min_spd), 0);
				mCPUTrain.mBtlTrain.SetAddPer(1, 0.1f);
			}
		} else if (mCPUTrain.mBtlTrain.m_CPUProc.m_CPU == Define.eCPU.eCPU_BTM_AND_SPEED) {
			if (mTrainPos == Define.eTrainBtlPos.eTP_TOP) {
				// Acts only while ahead and always slows: the offset is at most -0.1 and otherwise
				// no lower than -SpdMax; train_len 290 with min_len 300 gives +0.083, which
				// becomes -0.1.
				add_speed = (min_len - train_len) / 120;
				if (add_speed > -0.1f) {
					add_speed = -0.1f;
				} else if (add_speed < -SpdMax.Get()) {
					add_speed = -SpdMax.Get();
				}
				mCPUTrain.mBtlTrain.SetAdd(PlayerTrain.mBtlTrain.GetAdd() + add_speed, 0);
				mCPUTrain.mBtlTrain.SetAddPer(PlayerTrain.mBtlTrain.GetAddPer(), 0.1f);
				mCPUTrain.mBtlTrain.m_SpeedUpFrame.MathChangeEnd(cInter.eInter.eAddSub, PlayerTrain.mBtlTrain.m_SpeedUpFrame.Get(), 0.5f, false);
			}
		} else if(mCPUTrain.mBtlTrain.m_CPUProc.m_CPU == Define.eCPU.eCPU_LENGTH_BTM_SPEED) {
			if (train_len < min_len + org_length) {
				mCPUTrain.PlayerOrg = PlayerTrain;
				// Short of min_len+org_length the offset is negative, clamped to ±SpdMax; min_len
				// 100, org_length 50, train_len 90 give -60/120 = -0.5 before clamping.
				add_speed = -(min_len + (org_length - train_len)) / 120;
				if (add_speed < -SpdMax.Get()) {
					add_speed = -SpdMax.Get();
				} if (add_speed > SpdMax.Get()) {
					add_speed = SpdMax.Get();
				}
				mCPUTrain.mBtlTrain.SetAdd(PlayerTrain.mBtlTrain.GetAdd() + add_speed, 0);
				mCPUTrain.mBtlTrain.SetAddPer(PlayerTrain.mBtlTrain.GetAddPer(), 0.1f);
				mCPUTrain.mBtlTrain.m_SpeedUpFrame.MathChangeEnd(cInter.eInter.eAddSub, PlayerTrain.mBtlTrain.m_SpeedUpFrame.Get(), 0.5f, false);
			} else if (train_len < max_len + org_length) {
				mCPUTrain.PlayerOrg = PlayerTrain;
				add_speed *= 0.99f;
				mCPUTrain.mBtlTrain.SetAdd(PlayerTrain.mBtlTrain.GetAdd() + add_speed, 0);
				mCPUTrain.mBtlTrain.SetAddPer(PlayerTrain.mBtlTrain.GetAddPer(), 0.1f);
				mCPUTrain.mBtlTrain.m_SpeedUpFrame.MathChangeEnd(cInter.eInter.eAddSub, PlayerTrain.mBtlTrain.m_SpeedUpFrame.Get(), 0.5f, false);
			} else {
				mCPUTrain.PlayerOrg = PlayerTrain;
				// Past max_len+org_length a larger distance gives a larger positive offset, also
				// clamped to ±SpdMax.
				add_speed = (train_len - (min_len + org_length)) / 120;
				if (add_speed < -SpdMax.Get()) {
					add_speed = -SpdMax.Get();
				} if (add_speed > SpdMax.Get()) {
					add_speed = SpdMax.Get();
				}
				mCPUTrain.mBtlTrain.SetAdd(PlayerTrain.mBtlTrain.GetAdd() + add_speed, 0);
				mCPUTrain.mBtlTrain.SetAddPer(PlayerTrain.mBtlTrain.GetAddPer(), 0.1f);
				mCPUTrain.mBtlTrain.m_SpeedUpFrame.MathChangeEnd(cInter.eInter.eAddSub, PlayerTrain.mBtlTrain.m_SpeedUpFrame.Get(), 0.5f, false);
			}
			if (cGameMgr.Instance.ToKm(mCPUTrain.GetSpeed()) < min_spd) {
				mCPUTrain.mBtlTrain.SetAdd(cGameMgr.Instance.DSpeed(min_spd), 0);
				mCPUTrain.mBtlTrain.SetAddPer(1, 0.1f);
			}
			// The added speed is then pinned to DSpeed of min_spd or max_spd when ToKm of the
			// current speed falls outside that range.
			if (cGameMgr.Instance.ToKm(mCPUTrain.GetSpeed()) > max_spd) {
				mCPUTrain.mBtlTrain.SetAdd(cGameMgr.Instance.DSpeed(max_spd), 0);
				mCPUTrain.mBtlTrain.SetAddPer(1, 0.1f);
			}
		}
	}
	void CPU_Wait(float t) {
		mCPUTrain.mBtlTrain.m_CPUProc.m_WaitFrame -= t;
		if (mCPUTrain.mBtlTrain.m_CPUProc.m_WaitFrame <= 0) {
			mCPUTrain.mBtlTrain.m_CPUProc.m_WaitFrame = Define.CPU_WAIT_FRAME;
		}
	}
	/// <summary>
	/// PAD_1 takes priority over PAD_2, and the brake release runs only on a frame whose cnt lacks
	/// PAD_2 after old_cnt held it. The CPU boost and brake bits are handled on their own.
	/// </summary>
	void CPU_Input(float t) {
		if ((cnt & Define.PAD_1)>0) {
			mCPUTrain.SpeedAdd(t);
		} else if ((cnt & Define.PAD_2)>0) {
			mCPUTrain.Breake(t, min_spd);
		} else if ((old_cnt & Define.PAD_2)>0&&(cnt&Define.PAD_2)<=0) {
			mCPUTrain.BreakeRelease(t, false);
		}

		if ((cnt & Define.PAD_CPU_1)>0) {
			mCPUTrain.CPUSpeedAdd(t,max_spd,train_len);
		} else if ((cnt & Define.PAD_CPU_2)>0) {
			mCPUTrain.CPUBreake(t, min_spd, train_len);
		}
		old_cnt = cnt;
	}

	/// <summary>
	/// A ray from the player's front joint at y=0 along the player's yaw is cast against
	/// mTrainLength's collider placed at the CPU's nose: a forward hit means the CPU leads
	/// (eTP_TOP), a backward hit means it trails (eTP_Btm), and the hit distance becomes train_len.
	/// With no hit, train_len is kept and the position is eTP_Err.
	/// </summary>
	void ChkLength() {
		v = PlayerTrain.GetTopTrainBody().FJ.transform.position;
		v.y = 0;
		mRay.origin = v;
		mTrainLength.transform.position = mRay.origin;
		mTrainLength.transform.rotation = Quaternion.Euler(0, PlayerTrain.GetTopTrainBody().FJ.transform.rotation.eulerAngles.y, 0);
		mRay.direction = mTrainLength.transform.forward;

		v=mCPUTrain.GetTopTrainBody().BodyTopPos.position;
		v.y = 0;
		mTrainLength.transform.position = v;
		mTrainLength.transform.rotation = Quaternion.Euler(0, mCPUTrain.GetTopTrainBody().BodyTopPos.rotation.eulerAngles.y, 0);
		mTrainLength.col.enabled = true;
		bool hit = mTrainLength.col.Raycast(mRay, out HitPos, 999999);
		if (hit) {
			mTrainPos=Define.eTrainBtlPos.eTP_TOP;
			train_len = Vector3.Distance(mRay.origin, HitPos.point);
			mTrainLength.col.enabled = false;
			return; 
		}
		mRay.direction = -mRay.direction;
		hit = mTrainLength.col.Raycast(mRay, out HitPos, 999999);
		if (hit) {
			mTrainPos=Define.eTrainBtlPos.eTP_Btm;
			train_len = Vector3.Distance(mRay.origin, HitPos.point);
			mTrainLength.col.enabled = false;
			return;
		}
		mTrainLength.col.enabled = false;
		if (train_len == 0) {
			mTrainPos = Define.eTrainBtlPos.eTP_Err;
			return;
		}
		mTrainPos = Define.eTrainBtlPos.eTP_Err;
	}
}
