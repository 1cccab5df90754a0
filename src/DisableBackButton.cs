/*
 * While enabled, registers a back-button handler that reports the press as handled when the object
 * is active and does nothing else.
 */
using UnityEngine;

public class DisableBackButton : MonoBehaviour
{
	public void OnEnable()
	{
		GlobalScript.Instance.backButton.Add(Close);
	}
	
	public bool Close()
	{
		if(gameObject.activeInHierarchy)
		{
			return true;
		}
		return false;
	}
	
	public void OnDisable()
	{
		GlobalScript.Instance.backButton.Remove(Close);
	}
}
