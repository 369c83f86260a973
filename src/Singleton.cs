/*
 * Base for a class that has one shared instance surviving scene loads. Instance returns the
 * component found in the scene or, when there is none, a new object named after the class holding
 * one; the object is kept across scene loads either way.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_Instance;

	public static T Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (T)) as T;

				if (s_Instance == null)
				{
					GameObject obj = new GameObject(typeof (T).Name);
					s_Instance = obj.AddComponent(typeof (T)) as T;
				}
				DontDestroyOnLoad(s_Instance.gameObject);
			}

			return s_Instance;
		}
	}
}
