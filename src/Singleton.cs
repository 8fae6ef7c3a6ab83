using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance finds the existing component (also one whose Awake is
/// still running) or creates a GameObject holding it, kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	protected Singleton() {}

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
				if (_instance == null)
				{
					GameObject singleton = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(singleton);
					_instance = singleton.AddComponent<T>();
				}
			}
			return _instance;
		}
	}
}
