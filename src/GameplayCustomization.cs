using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The outfit of the level's player character: the character and its chosen item per category.
/// </summary>
public class GameplayCustomization : MonoBehaviour
{
    public CharacterAsset playerChar;
    public List<int> customizationSettings;
}
