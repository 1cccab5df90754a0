/*
 * Deactivates its GameObject at Start when running on the chosen platform.
 */
using UnityEngine;

public class DisableForPlatform : MonoBehaviour {

	public RuntimePlatform platformToDisable;


	void Start()
	{
		if(Application.platform == platformToDisable)
		{
			gameObject.SetActive(false);
		}
	}
}
