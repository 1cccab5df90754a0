/*
 * Describes one customization item, with its in-game, solo and menu data, its shop display and its
 * price.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class CustomizationItem : ScriptableObject {

	[FormerlySerializedAs("name")]
	public string itemName;
	public CustomizationData ingameData;
	public CustomizationData ingameSoloData;
	public CustomizationData menuData;
	public Sprite shopSprite;
	public string description;
	public int price;
	public bool alreadyUnlock;
	public string uid;
	public bool special;
	public string inAppId;
	
	public bool CheckPurchase()
	{
		// The item counts as owned when the value saved under its uid is at least 1, or when it
		// ships unlocked.
		return PlayerPrefsSerializer.GetInt(uid, 0) >= 1 || alreadyUnlock;
	}
}
