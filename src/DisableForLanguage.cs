/*
 * Deactivates its game object when the current localization language code is listed in
 * languagesToDisable, checked at Start and on each enable.
 */
using UnityEngine;
using System.Linq;

public class DisableForLanguage : MonoBehaviour {

    public string[] languagesToDisable;

	// Use this for initialization
	void Start () {
        if (languagesToDisable.Contains(I2.Loc.LocalizationManager.CurrentLanguageCode))
            gameObject.SetActive(false);
	}

	void OnEnable () {
        if (languagesToDisable.Contains(I2.Loc.LocalizationManager.CurrentLanguageCode))
            gameObject.SetActive(false);
	}
}
