using UnityEngine;

/// <summary>
/// Base of the scene managers: one instance of T, reached by the static instance. The last one awake is the
/// instance; before any Awake the scene is searched for one.
/// </summary>
public class TelletiaManagerTemplate<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_Instance = null;

	public static T instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(T)) as T;
			}
			return s_Instance;
		}
	}

	protected void Awake()
	{
		s_Instance = this as T;
	}
}
