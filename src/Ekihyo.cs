using UnityEngine;

// A station name board (駅標) in a scenery model.
public class Ekihyo : MonoBehaviour
{
}
