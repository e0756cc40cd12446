using UnityEngine;

/// <summary>
/// A behaviour with one instance: the one in the scene, or a new one on its own game object.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T _Instance;

	public static bool IsInitialized
	{
		get { return _Instance != null; }
	}

	public static T Instance
	{
		get
		{
			if (_Instance == null)
			{
				// FindObjectOfType sees only active objects. With none, a new object named after
				// the type is made. A destroyed instance compares null and is looked up again.
				_Instance = (T)FindObjectOfType(typeof(T));
				if (_Instance == null)
				{
					_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _Instance;
		}
	}
}
