using UnityEngine;

/// <summary>
/// Base of scene-wide managers. Instance is found lazily and cached, so it does not depend on a
/// base Awake (subclasses declare their own private Awake).
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed object compares equal to null, so it is looked up again.
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
}
