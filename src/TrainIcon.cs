/*
 * Sets a train status icon's look from its linked TrainBody each time UpdateIcon is called. The
 * gauge is cleared first, then the first matching case in a fixed order sets the icon's color and
 * offset. A speed ratio below 1 is checked first, so it takes precedence over every flag, and only
 * the one-wheel case refills the gauge.
 */
using UnityEngine;

// 列車アイコン
public class TrainIcon : MonoBehaviour
{
	// 基準になる列車本体
	public TrainBody Body;
	// アイコン
	public UI2DSprite Icon;
	// 浮き具合のゲージ
	public UI2DSprite Mask;

	// 通常の色
	private Color norm = new Color(0f, 1f, 0f, 1f);
	// 土管の色
	private Color dosan = new Color(0f, 0.5f, 1f, 1f);
	// 何かしら吹っ切れてるみたいね
	private Color outRunColor = new Color(1f, 0.25f, 0f, 1f);
	// 土管から飛んだ
	private Color skyColor = new Color(0.25f, 0.75f, 1f, 1f);
	// 一輪浮き
	private Color oneWheel = new Color(1f, 0.75f, 0f, 1f);
	// 一輪土管
	private Color oneWheelDosan = new Color(1f, 1f, 0f, 1f);
	// ドリフト
	private Color drift = new Color(0f, 1f, 1f, 1f);
	// 土管のドリフト
	private Color driftDosan = new Color(0f, 0.5f, 1f, 1f);
	// 一輪ドリフト
	private Color oneDrift = new Color(0.25f, 1f, 1f, 1f);
	// 土管の一輪ドリフト
	private Color oneDriftDosan = new Color(0.125f, 0.5f, 1f, 1f);

	/// <summary>
	/// Runs before any UpdateIcon call, so the icon starts green, centered and with an empty gauge.
	/// </summary>
	public void Awake()
	{
		// 通常色をセット
		Icon.color = norm;
		// ポジションを中心に戻す
		Icon.transform.localPosition = Vector3.zero;

		// ゲージを空に
		Mask.fillAmount = 0.0f;
	}

	// 更新
	public void UpdateIcon()
	{
		// ゲージをリセット
		Mask.fillAmount = 0f;

		// Red and alpha rise with the speed ratio: at 0.5, red is 0.25+0.375=0.625 and alpha 0.75.
		// This case leaves the position unchanged, so an earlier offset stays.
		if (Body.GetPrivateSpeedPer() < 1.0f)
		{
			// 速度を参照
			Icon.color = new Color(0.25f + (0.75f * Body.GetPrivateSpeedPer()), 0f, 0f, 0.5f + (0.5f * Body.GetPrivateSpeedPer()));
		}
		else if (Body.ChkBtlFlg(
			TrainBody.eTrailBtlFlg.eTBF_R_OUT,
			TrainBody.eTrailBtlFlg.eTBF_L_OUT,
			TrainBody.eTrailBtlFlg.eTBF_CLASH)
			|| Body.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_CLASH_FLY))
		{
			// 当たってふっとんだ
			Icon.color = outRunColor;
			// Offset is re-rolled on each call, up to 2 units per axis, so the icon shakes while
			// the state holds.
			Icon.transform.localPosition = new Vector3(Random.Range(-2.0f, 2.0f), Random.Range(-2.0f, 2.0f), 0.0f);
		}
		else if (Body.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_SKY))
		{
			// 土管から飛んだ
			Icon.color = skyColor;
			Icon.transform.localPosition = Vector3.zero;
		}
		else if (Body.ChkBtlFlg(
			TrainBody.eTrailBtlFlg.eTBF_R_WHEEL,
			TrainBody.eTrailBtlFlg.eTBF_L_WHEEL))
		{
			// 浮いた
			if (Body.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_AREA))
			{
				// 土管エリア
				Icon.color = oneWheelDosan;
			}
			else
			{
				// The gauge below is |m_OutParam| over OutParam times two multipliers: m_OutParam
				// -30 against 60, with both multipliers 1, fills 0.5.
				Icon.color = oneWheel;
			}
			// 手ブレを付与
			Icon.transform.localPosition = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0f);
			// 規定値に対してどのくらい浮いてるか
			Mask.fillAmount = Mathf.Abs(Body.m_OutParam) / Body.mParentOrg.mBtlTrain.OrgInfo.OutParam * Body.mParentOrg.DriftAddPer() * Body.mParentOrg.Drift2Per();
		}
		else if (Body.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DRIFT))
		{
			// ドリフトしてるよ
			if (Body.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_AREA))
			{
				// 土管エリア
				Icon.color = driftDosan;
			}
			else
			{
				// driftDosan has the same values as dosan, so a drift in the pipe area looks like
				// the plain pipe state.
				Icon.color = drift;
			}
			// ブレ無し
			Icon.transform.localPosition = Vector3.zero;
		}
		else if (Body.ChkBtlFlg(
			TrainBody.eTrailBtlFlg.eTBF_1WHEEL_DRIFT_R,
			TrainBody.eTrailBtlFlg.eTBF_1WHEEL_DRIFT_L))
		{
			// 一輪ドリフトしてるよ
			if (Body.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_AREA))
			{
				// 土管エリア
				Icon.color = oneDriftDosan;
			}
			else
			{
				// Plain drift is tested first, so if both drift flags are set, this color never
				// shows.
				Icon.color = oneDrift;
			}
			// ブレ無し
			Icon.transform.localPosition = Vector3.zero;
		}
		else
		{
			// そうでなければ通常中央
			if (Body.ChkBtlFlg(TrainBody.eTrailBtlFlg.eTBF_DOSAN_AREA))
			{
				// 土管エリア
				Icon.color = dosan;
			}
			else
			{
				// Same green Awake sets.
				Icon.color = norm;
			}
			// ブレ無し
			Icon.transform.localPosition = Vector3.zero;
		}
	}
}
