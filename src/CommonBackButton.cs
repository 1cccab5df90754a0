/*
 * While enabled, registers Close with the global back-button list. Close clicks baseButton, or
 * hides the object if none is set, and returns whether it acted.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonBackButton : MonoBehaviour {

	public Button baseButton;

	public void OnEnable()
	{
		GlobalScript.Instance.backButton.Add(Close);
	}

	public bool Close()
	{
		if(gameObject.activeInHierarchy)
		{
			if(null != baseButton)
			{
				baseButton.onClick.Invoke();
			}
			else
			{
				gameObject.SetActive(false);
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	public void OnDisable()
	{
		GlobalScript.Instance.backButton.Remove(Close);
	}
}
