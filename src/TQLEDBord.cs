/*
 * Animates an LED board. A 12-step cycle blinks the colon and, in flash mode, switches between two
 * train images. The main texture always scrolls sideways, and a second texture also scrolls when
 * ScrollMode is on.
 */
using UnityEngine;

public class TQLEDBord : MonoBehaviour
{
	public bool FlashMode;
	public GameObject Train0;
	public GameObject Train1;

	public bool ScrollMode;
	public GameObject ScrollBig;
	public GameObject Collon;

	public MeshRenderer MainMesh;
	public int MatIndex;
	public MeshRenderer ScrollMesh;

	public float ScrollPer = 0.1f;
	public float BigScrollPer = 0.2f;
	Vector2 uv = Vector2.zero;
	Vector2 big_uv = Vector2.zero;

	float update_time;
	int update_time_int;

	void Update()
	{
		if(FlashMode)
		{
			// In flash mode the clock advances twice as fast, so the 12-step cycle takes half as
			// long.
			update_time += cGameMgr.Instance.MgrUpdate * 2;
		}
		else
		{
			update_time += cGameMgr.Instance.MgrUpdate;
		}
		// Subtracting 12 wraps the clock into steps 0 to 11 and keeps any overshoot.
		if(update_time >= 12)
		{
			update_time -= 12;
		}
		// Visibility only changes when the whole-number step changes, not on every frame.
		if((int)update_time != update_time_int)
		{
			update_time_int = (int)update_time;
			// Odd steps hide everything. Steps 0, 2 and 4 show Train0, and steps 6, 8 and 10 show
			// Train1, each with the colon on.
			switch (update_time_int) {
			case 0:
			case 2:
			case 4:
				if(FlashMode)
				{
					Train0.SetActive(true);
					Train1.SetActive(false);
				}
				Collon.SetActive(true);
				break;
			case 1:
			case 3:
			case 5:
			case 7:
			case 9:
			case 11:
				if(FlashMode)
				{
					Train0.SetActive(false);
					Train1.SetActive(false);
				}
				Collon.SetActive(false);
				break;
			case 6:
			case 8:
			case 10:
				if(FlashMode)
				{
					Train0.SetActive(false);
					Train1.SetActive(true);
				}
				Collon.SetActive(true);
				break;
			default:
				break;
			}
		}

		uv.x += ( cGameMgr.Instance.MgrUpdate * ScrollPer );
		// Wrapping keeps the offset in the range 0 to 1; for example, 1.05 becomes 0.05.
		if(uv.x >= 1) { uv.x -= 1; }
		MainMesh.materials[MatIndex].SetTextureOffset( "_MainTex", uv );

		if(ScrollMode)
		{
			big_uv.x += ( cGameMgr.Instance.MgrUpdate * BigScrollPer );
			if(big_uv.x >= 1) { big_uv.x -= 1; }
			ScrollMesh.materials[0].SetTextureOffset( "_MainTex", big_uv );
		}
	}

}
