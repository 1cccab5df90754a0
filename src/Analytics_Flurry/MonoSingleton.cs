/*
 * Lazily supplies one shared component of type T: Instance reuses one found in the scene or
 * creates a persistent GameObject for it, and after any OnDestroy, Instance returns null.
 */
using UnityEngine;

namespace Analytics_Flurry
{
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T s_Instance;
	static bool s_IsDestroyed;
	
	public static T Instance
	{
		get
		{
			if(s_IsDestroyed)
			{
				return null;
			}
			
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(T)) as T;
				if(s_Instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent(typeof(T)) as T;
				}
			}
			
			return s_Instance;
		}
	}
	
	protected virtual void OnDestroy()
	{
		if(s_Instance)
		{
			Destroy(s_Instance);
		}
		
		s_Instance = null;
		s_IsDestroyed = true;
	}
}
}
