using UnityEngine;


/// <summary>
/// Pairs an AudioSource with two integers, AudioGroup and AudioNo, and has no behavior of its own.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	public AudioSource Player;
	public int AudioGroup;
	public int AudioNo;
}
