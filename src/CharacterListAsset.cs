/*
 * Holds the list of playable characters and picks the selected one by the "selectedchar"
 * preference, which defaults to index 0. Each CharacterAsset stores Resources paths that its
 * Instantiate methods load and clone.
 */
using UnityEngine;

public class CharacterListAsset : ScriptableObject {

	public CharacterAsset[] charList;

	public CharacterAsset CurrentCharacter
	{
		get
		{
			// A saved index outside charList throws instead of being clamped.
			return charList [ PlayerPrefsSerializer.GetInt( "selectedchar", 0 ) ];
		}
	}

	public int CurrentCharacterId
	{
		get
		{
			return PlayerPrefsSerializer.GetInt( "selectedchar", 0 );
		}
	}
}

[System.Serializable]
public class CharacterAsset
{
	public string internalName;
	public string localizedName;
	public string assetPath;
	public string previewAssetPath;
	public string ritualAssetPath;
	public string customizationPrefix;
	public bool hidden;
	public Sprite thumbnail;

	public bool HasCustomization
	{
		get
		{
			// Only an exactly empty prefix means no customization, so a null prefix still returns
			// true.
			return customizationPrefix != string.Empty;
		}
	}

	public GameObject InstantiateCharacter()
	{
		// The clone is cast with as, so an asset that is not a GameObject yields null.
		return Object.Instantiate(Resources.Load(assetPath)) as GameObject;
	}

	public GameObject InstantiatePreview()
	{
		return Object.Instantiate(Resources.Load(previewAssetPath)) as GameObject;
	}

	public GameObject InstantiateRitual()
	{
		return Object.Instantiate(Resources.Load(ritualAssetPath)) as GameObject;
	}
}
