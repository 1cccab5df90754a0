// Builds the objects that the boot scene "LoadingScene" holds, with their fields set as the
// inspector would (scenes are not written). Used by the Player and by the tests.
using UnityEngine;
using UnityEngine.UI;

public static class LoadingScene
{
    public const string Name = "LoadingScene";
    // The story levels (the game logs levels 1 to 13).
    const int StoryLevels = 13;

    // The products the store lists; custo products unlock the save key named by custoName.
    static readonly IAPManager.InAppProduct[] products =
    {
        Product("lih_premium", false, null),
        Product("character_special", false, null),
        Product("character_aya", false, null),
        Product("customization_unlock", true, "customization_unlock"),
        Product("customization_special", true, "customization_special"),
    };

    /// <summary>
    /// Registers the scene so that every load of "LoadingScene" builds its objects.
    /// </summary>
    public static void Register()
    {
        Headless.SceneLoaders[Name] = Build;
    }

    public static void Build()
    {
        // Inactive while the fields are set, so Awake sees them as in a loaded scene.
        GameObject global = new GameObject("GlobalScript");
        global.SetActive(false);
        GlobalScript script = global.AddComponent<GlobalScript>();
        script.inAppPurchaseManager = global.AddComponent<IAPManager>();
        script.inAppPurchaseManager.iapProducts = products;
        script.saveHelper = global.AddComponent<SaveHelperScript>();
        script.saveHelper.mergePrefs = new PlayerPrefsSerializer.MergePrefsArray[0];
        script.levelUnlock = global.AddComponent<LevelUnlockManager>();
        script.levelUnlock.levels = new LevelUnlockManager.Level[StoryLevels];
        for (int i = 0; i < StoryLevels; i++) script.levelUnlock.levels[i] = new LevelUnlockManager.Level { number = i + 1 };
        script.iCloudSync = global.AddComponent<ICloudSync>();
        script.notificationScheduler = global.AddComponent<NotificationScheduler>();
        script.backButton = global.AddComponent<BackButton>();
        script.saveTexture = new Texture2D(4, 4);
        global.SetActive(true);

        GameObject fade = new GameObject("ScreenFade");
        fade.SetActive(false);
        ScreenFade screenFade = fade.AddComponent<ScreenFade>();
        screenFade.group = fade.AddComponent<CanvasGroup>();
        screenFade.image = Child(fade, "Image").AddComponent<Image>();
        screenFade.textObject = Child(fade, "Text").AddComponent<Text>();
        screenFade.subText = Child(fade, "SubText").AddComponent<Text>();
        screenFade.loadingObject = Child(fade, "Loading");
        screenFade.loadingObject.AddComponent<LoadingAnimation>();
        screenFade.loadingObject.SetActive(false);
        fade.SetActive(true);

        new GameObject("SocialInitialization").AddComponent<SocialInitialization>();
        new GameObject("LoadSceneScript").AddComponent<LoadSceneScript>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static IAPManager.InAppProduct Product(string id, bool custo, string custoName)
    {
        IAPManager.InAppProduct p = new IAPManager.InAppProduct();
        p.productIdName = id;
        p.productNameApple = id;
        p.productNameGoogle = id;
        p.custo = custo;
        p.custoName = custoName;
        return p;
    }
}
