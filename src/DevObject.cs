using UnityEngine;

public class DevObject : MonoBehaviour 
{
	private void Awake()
	{
		#if !JS_DEV
		Destroy(this);
		#endif
	}
	
}
