/*
 * Drives a character-selection screen: on enable it takes the current character from the list
 * asset, spawns its preview inside the preview window and shows either the OK or the buy button
 * depending on whether that character is unlocked. ChangeCharacter repeats that setup for another
 * index. SetCharacter stores the chosen index. The unlock path runs a purchase coroutine and, on
 * success, records the unlock, saves the selection and deactivates the screen, which triggers the
 * OnDisable cleanup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using I2.Loc;

public class CharacterSelection : MonoBehaviour {
	public GameObject previewWindow;
	public CharacterListAsset charList;
	public CharacterAsset selectedChar;
	public GameObject previewObject;
	public GameObject customizeButton;

	public int selectedCharId;
	public GameObject titlePMCF;

	public GameObject okButton;
	public GameObject buyButton;
	public Text buyNowText;

	void Start()
	{
		// Runs once for this component, so the label keeps the product info read at first
		// activation.
		buyNowText.text = ScriptLocalization.Get("POPUP_BUY_NOW")+" - " +GlobalScript.Instance.inAppPurchaseManager.GetProductInfo("character_special");
	}

	void OnEnable()
	{
		previewWindow.SetActive(true);
		selectedChar = charList.CurrentCharacter;
		selectedCharId = charList.CurrentCharacterId;
		previewObject = selectedChar.InstantiatePreview();
		previewObject.transform.SetParent(previewWindow.transform, false);
		customizeButton.SetActive(selectedChar.HasCustomization);
		// Only "daniel" and "aya" can be locked behind a purchase, and only "daniel" shows the
		// extra title. Every other character is selectable at once.
		if(selectedChar.internalName== "daniel")
		{
			titlePMCF.SetActive(true);
			if(!SaveUtilities.PMCFUnlocked())
			{
				okButton.SetActive(false);
				buyButton.SetActive(true);
			}
				
			else
			{
				okButton.SetActive(true);
				buyButton.SetActive(false);
			}
		}
		else if(selectedChar.internalName== "aya")
		{
			titlePMCF.SetActive(false);
			if(!SaveUtilities.AyaUnlocked())
			{
				okButton.SetActive(false);
				buyButton.SetActive(true);
			}
			else
			{
				okButton.SetActive(true);
				buyButton.SetActive(false);
			}
		}
		else
		{
			titlePMCF.SetActive(false);
			okButton.SetActive(true);
			buyButton.SetActive(false);
		}
	}

	void OnDisable()
	{
		// The window is hidden and the preview destroyed only when a preview exists.
		if(previewObject != null)
		{
			previewWindow.SetActive(false);
			Destroy(previewObject);
		}
	}

	public void ChangeCharacter(int id)
	{
		// Picking the index already shown does nothing, so the preview is not rebuilt.
		if(id != selectedCharId)
		{
            selectedChar = charList.charList[id];
			selectedCharId = id;

			// The old preview is destroyed before the new one spawns, so the window holds one
			// preview at a time.
			if(previewObject != null)
				Destroy(previewObject);
			previewObject = selectedChar.InstantiatePreview();
			previewObject.transform.SetParent(previewWindow.transform, false);
			customizeButton.SetActive(selectedChar.HasCustomization);
			if(selectedChar.internalName== "daniel")
			{
				titlePMCF.SetActive(true);
				if(!SaveUtilities.PMCFUnlocked())
				{
					okButton.SetActive(false);
					buyButton.SetActive(true);
				}
				
				else
				{
					okButton.SetActive(true);
					buyButton.SetActive(false);
				}
			}
			else if(selectedChar.internalName== "aya")
			{
				titlePMCF.SetActive(false);
				if(!SaveUtilities.AyaUnlocked())
				{
					okButton.SetActive(false);
					buyButton.SetActive(true);
				}
				else
				{
					okButton.SetActive(true);
					buyButton.SetActive(false);
				}
			}
			else
			{
				titlePMCF.SetActive(false);
				okButton.SetActive(true);
				buyButton.SetActive(false);
			}
		}
	}

	public void SetCharacter()
	{
		// Stores the index under "selectedchar" and then flushes it with Save.
		PlayerPrefsSerializer.SetInt("selectedchar", selectedCharId);
		PlayerPrefsSerializer.Save();
	}

	public void Customize()
	{
		if(selectedChar.HasCustomization)
		{
			// The kaito variants set only ShowCusto, while aya also sets ForceAya. Other
			// customizable characters trigger nothing here.
			if(selectedChar.internalName == "kaitoaya"|| selectedChar.internalName == "kaito")
			{
				LoadSceneHelper.Instance.Add("ShowCusto", true);
				ScreenFade.Instance.FadeIn(1, "KaitoAdventure");
			}
			if(selectedChar.internalName == "aya")
			{
				LoadSceneHelper.Instance.Add("ForceAya", true);
				LoadSceneHelper.Instance.Add("ShowCusto", true);
				ScreenFade.Instance.FadeIn(1, "KaitoAdventure");
			}
		}
	}

	public void UnlockLastChoice()
	{
		StartCoroutine(TryUnlockLastChoice());
	}
	
	/// <summary>
	/// Deactivating the object at the end runs OnDisable, which removes the preview.
	/// </summary>
	void UnlockLastChoiceOK()
	{
		switch(selectedChar.internalName)
		{
		case "daniel":
			SaveUtilities.UnlockPMCF();
			break;
		case "aya":
			PlayerPrefsSerializer.SetInt("aya_unlocked", 1);
			PlayerPrefsSerializer.Save();
			break;
		}

		SetCharacter();

		this.gameObject.SetActive(false);
	}
	
	public IEnumerator TryUnlockLastChoice()
	{
		// ok becomes true only for the two purchasable names, so any other character reaches the
		// error message regardless of success.
		bool ok = false;
		switch(selectedChar.internalName)
		{
		case "daniel":
			yield return StartCoroutine(GlobalScript.Instance.inAppPurchaseManager.BuySpecialCharacter());
			ok = true;
			break;	
		case "aya":

			yield return StartCoroutine(GlobalScript.Instance.inAppPurchaseManager.BuyAya());
			ok = true;
			break;		
		}
		
		// success is read only after the purchase coroutine has finished.
		if(GlobalScript.Instance.inAppPurchaseManager.success && ok)
		{
			
			UnlockLastChoiceOK();
		}
		else
		{
			AndroidMessage.Create(ScriptLocalization.GetOrTerm("EDITOR_ERROR", "Error"), "" );
		}
	}
}
