using UnityEngine;

// 列車当たり判定用
public class TrainLength : MonoBehaviour
{
	// 当たり判定
	public BoxCollider col;
}
