/*
 * Sets up the gameplay scene for the chosen character. It picks a CharacterAsset from charList,
 * spawns that character's ritual and character, and passes the character and customization
 * settings to customizationHandler. It then copies the scene objects assigned in the inspector,
 * plus saved input settings, into static GameUtilities fields that other gameplay code reads.
 * Start fills that static state, and OnDestroy calls GameUtilities.ClearAll.
 */
using UnityEngine;
using Kits;
using System.Collections.Generic;

public class GameplayLoader : MonoBehaviour {

    public GameplayCustomization customizationHandler;
    public List<int> customizationSettings;

    GameObject playerObject;
    public GameObject starsContainer, movingObstacleContainer, fixedObstacleContainer, roadContainer;
    public Transform roadLeft, roadRight;
    public MoveChilds moveScript;
    public GameObject mainCamera;
    public Transform ritualContainer;

    public CharacterListAsset charList;

    void Start()
    {
        // A "forcecharacter" entry in LoadSceneHelper overrides the saved "selectedchar"
        // preference. For example, forcecharacter 3 selects charList.charList[3] even if the saved
        // choice is 0. The entry is removed on the next line, so the override lasts for this one
        // load.
        CharacterAsset selectedData = charList.charList[LoadSceneHelper.Instance.KeyExists("forcecharacter") ? (int)LoadSceneHelper.Instance.GetData("forcecharacter", 0) : PlayerPrefsSerializer.GetInt("selectedchar", 0)];
        LoadSceneHelper.Instance.Remove("forcecharacter");
        selectedData.InstantiateRitual().transform.SetParent(ritualContainer, false);
        playerObject = selectedData.InstantiateCharacter();
        playerObject.name = "PlayerWrapper";
        playerObject.transform.position = Vector3.zero;
        // From here on, playerObject is the child named "PlayerCharacter", not the wrapper at the
        // origin, and that child is what InitGameplayUtilities publishes.
        playerObject = playerObject.transform.FindChild("PlayerCharacter").gameObject;

        customizationHandler.playerChar = selectedData;
        customizationHandler.customizationSettings = customizationSettings;
        InitGameplayUtilities();
        GameUtilities.playerCharacter = selectedData.internalName;
        charList = null;
        // This must come after InitGameplayUtilities, because it reads GameUtilities.mainCamera
        // and roadContainer, which are assigned there. It makes the camera's parent a child of the
        // road container.
        GameUtilities.mainCamera.transform.parent.SetParent(GameUtilities.roadContainer.transform);
    }

    void InitGameplayUtilities()
    {
        
        GameUtilities.playerObject = playerObject;
        GameUtilities.starsContainer = starsContainer;
        GameUtilities.movingObstacleContainer = movingObstacleContainer;
        GameUtilities.fixedObstacleContainer = fixedObstacleContainer;
        GameUtilities.roadContainer = roadContainer;
        GameUtilities.roadLeft = roadLeft;
        GameUtilities.roadRight = roadRight;
        GameUtilities.moveScript = moveScript;
        GameUtilities.mainCamera = mainCamera;

        // When no preference is stored, the defaults are a sync offset of 0, a pressure
        // sensitivity of 0.8 and pressure touch enabled. Pressure touch counts as enabled only
        // when the stored int equals 1.
        GameUtilities.globalSyncOffset = PlayerPrefs.GetFloat("globalSyncOffset",0);
        GameUtilities.pressureSensitivity = PlayerPrefs.GetFloat("pressureSensitivity",0.8f);
        GameUtilities.pressureTouchEnabled = PlayerPrefs.GetInt("pressureEnabled",1) == 1;
    }

    public void OnDestroy()
    {
        GameUtilities.ClearAll();
    }
}
