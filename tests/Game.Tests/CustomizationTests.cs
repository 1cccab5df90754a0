// Job 14: outfits and characters; job 15: in-app purchases.
using System.Collections.Generic;
using System.Linq;
using Spine;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// These tests build the outfit and character scenes in code, then check what is worn, what is
/// stored in PlayerPrefsSerializer, and which product ids the purchase calls send to the store.
/// </summary>
public class CustomizationTests : GameTest
{
    CustomizationMenu menu;
    PopupLockScript lockPopup;
    SkeletonAnimation zensavik;

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // Passing false to SetParent keeps the child's local transform values.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    // Four categories of three items, one slot each; items 0 and 1 are owned, item 2 is sold.
    static CustomizationGlobal Catalogue()
    {
        AtlasAsset atlas = ScriptableObject.CreateInstance<AtlasAsset>();
        // The atlas text starts with one page header; each item adds a region named after its
        // category and index, such as "c1i2".
        string regions = "outfits.png\nsize: 64,64\n";
        CustomizationGlobal global = ScriptableObject.CreateInstance<CustomizationGlobal>();
        global.categories = new List<CustomizationGlobal.CustomizationCategory>();
        for (int c = 0; c < 4; c++)
        {
            CustomizationSlot slot = ScriptableObject.CreateInstance<CustomizationSlot>();
            // Each category has one slot, slot c carrying attachment part c, which is the pair
            // Worn reads back.
            slot.attachments = new[] { new CustomizationSlot.SlotAttachmentPair { slot = "slot" + c, attachment = "part" + c } };
            var category = new CustomizationGlobal.CustomizationCategory { name = "Category" + c, items = new List<CustomizationItem>() };
            for (int i = 0; i < 3; i++)
            {
                regions += "c" + c + "i" + i + "\n  xy: 0, 0\n";
                CustomizationData data = ScriptableObject.CreateInstance<CustomizationData>();
                data.slot = slot;
                data.atlasAsset = atlas;
                // Every region is tinted red, so its green component is 0, which the outfit test
                // checks on the worn attachment.
                data.slotData = new List<CustomizationData.SlotData> { new CustomizationData.SlotData { region = "c" + c + "i" + i, color = Color.red } };
                CustomizationItem item = ScriptableObject.CreateInstance<CustomizationItem>();
                item.itemName = "Item" + i;
                item.menuData = item.ingameData = item.ingameSoloData = data;
                item.description = "ITEM_" + i;
                item.alreadyUnlock = i < 2;
                // The uid is built from category and index, while every item shares the single
                // in-app product id "customization_unlock".
                item.uid = "zensavik_custom" + c + "_" + i;
                item.inAppId = "customization_unlock";
                category.items.Add(item);
            }
            global.categories.Add(category);
        }
        // The atlas text is set only after the loop, once all twelve region names have been added
        // to it.
        atlas.atlasFile = new TextAsset(regions);
        return global;
    }

    // The "KaitoAdventure" scene's outfit part: the character, the story menu and the closed outfit panel.
    void BuildOutfitScene()
    {
        CustomizationGlobal global = Catalogue();
        SkeletonDataAsset skeleton = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // The skeleton declares slot0 to slot3, the slot names the catalogue's four categories
        // use.
        skeleton.skeletonJSON = new TextAsset("{\"slots\":[{\"name\":\"slot0\"},{\"name\":\"slot1\"},{\"name\":\"slot2\"},{\"name\":\"slot3\"}]}");
        GameObject character = new GameObject("Zensavik");
        zensavik = character.AddComponent<SkeletonAnimation>();
        zensavik.skeletonDataAsset = skeleton;
        SkinCustomization skin = character.AddComponent<SkinCustomization>();
        skin.skeletonRenderer = zensavik;
        ZensavikCustomization custom = character.AddComponent<ZensavikCustomization>();
        custom.skinCustomization = skin;
        custom.globalCustomization = global;

        GameObject row = Headless.CreatePrefab("Row");
        GameObject label = Child(row, "Label"), picture = Child(row, "Picture"), locked = Child(row, "Lock");
        CustomizationCategory rowScript = row.AddComponent<CustomizationCategory>();
        rowScript.label = label.AddComponent<Text>();
        rowScript.picture = picture.AddComponent<Image>();
        rowScript.lockIcon = locked;

        GameObject panel = new GameObject("CustomizationPanel");
        // The panel starts hidden; Show opens it, and equipping an owned item closes it again.
        panel.SetActive(false);
        menu = Child(panel, "Menu").AddComponent<CustomizationMenu>();
        menu.menuScript = new GameObject("KaitoAdventure").AddComponent<KaitoAdventure>();
        menu.menuScript.levelsCanvasGroup = new GameObject("Levels").AddComponent<CanvasGroup>();
        menu.menuScript.levelInfoCanvasGroup = new GameObject("LevelInfo").AddComponent<CanvasGroup>();
        menu.global = global;
        menu.categoryContainer = Child(panel, "Rows");
        menu.categoryPrefab = row;
        menu.customMenu = new[] { custom };
        menu.customZensavik = new ZensavikCustomization[0];
        menu.cam = new GameObject("PreviewCamera");
        menu.totalCost = Child(panel, "Cost").AddComponent<Text>();

        GameObject popup = new GameObject("LockPopup");
        popup.SetActive(false);
        lockPopup = popup.AddComponent<PopupLockScript>();
        lockPopup.mainText = Child(popup, "Text").AddComponent<Text>();
        lockPopup.itemPreview = Child(popup, "Preview").AddComponent<Image>();
        lockPopup.BuyNowText = Child(popup, "BuyNow").AddComponent<Text>();
        lockPopup.custoMenu = menu;
        // The regular and the special lock popups are the same object, so the test checks one
        // popup whichever kind is used.
        menu.lockPopup = menu.lockPopupSpecial = lockPopup;
    }

    // The shown rows by id (the menu moves rows in the hierarchy when it lists items).
    List<CustomizationCategory> Rows()
    {
        return menu.categoryContainer.GetComponentsInChildren<CustomizationCategory>().OrderBy(r => r.id).ToList();
    }

    // The region the character wears in a category's slot.
    string Worn(int category)
    {
        Skeleton skeleton = zensavik.skeleton;
        // Looks up the attachment in the category's slot on the current skin and returns its atlas
        // region name, for example "c1i0" for the default item of category 1.
        var part = (RegionAttachment)skeleton.Skin.GetAttachment(skeleton.FindSlotIndex("slot" + category), "part" + category);
        return ((AtlasRegion)part.RendererObject).name;
    }

    void OpenOutfits()
    {
        Headless.SceneLoaders["KaitoAdventure"] = () => Headless.BuildScene(BuildOutfitScene);
        Headless.LoadScene("KaitoAdventure");
        // One frame runs the components' start-up, which dresses the character from the stored
        // choices.
        Headless.Frame();
    }

    [Fact]
    public void OutfitIsPreviewedEquippedAndWornAtTheNextStartWhileALockedOneAsksForAPurchase()
    {
        Boot();
        OpenOutfits();
        // With nothing stored, category 1 wears its first item.
        Assert.Equal("c1i0", Worn(1));

        // Show followed by Back leaves the menu on the list of categories.
        menu.Show();
        menu.Back();
        Assert.Equal(new[] { "Category0", "Category1", "Category2", "Category3" }, Rows().Select(r => r.label.text));
        Rows()[1].Click();
        Assert.Equal(new[] { "Item0", "Item1", "Item2" }, Rows().Select(r => r.label.text));
        Assert.False(lockPopup.gameObject.activeSelf);

        // A sold item is previewed, cannot be kept, and asks for its purchase, which the unpaid store refuses.
        Rows()[2].Click();
        Assert.Equal("c1i2", Worn(1));
        Assert.True(lockPopup.gameObject.activeSelf);
        // The shown cost for the one sold item is "1".
        Assert.Equal("1", menu.totalCost.text);
        // Buy does nothing for a sold item: no choice is stored for category 1.
        menu.Buy();
        Assert.False(PlayerPrefsSerializer.HasKey("zensavik_custom1"));
        lockPopup.Buy();
        Headless.Run(1);
        Assert.Equal(new[] { "customization_unlock" }, StoreStandIn.PurchaseRequests);
        // After the refused purchase the preview goes back to the item that was worn before, and
        // the sold item stays locked.
        Assert.Equal("c1i0", Worn(1));
        Assert.False(PlayerPrefsSerializer.HasKey("zensavik_custom1_2"));

        // An owned item is equipped and worn again when the scene starts anew.
        Rows()[1].Click();
        menu.Buy();
        // Equipping stores the item's index under the category key, so item 1 of category 1 is
        // saved as 1 under "zensavik_custom1".
        Assert.Equal(1, PlayerPrefsSerializer.GetInt("zensavik_custom1"));
        Assert.False(menu.transform.parent.gameObject.activeSelf);
        // Clearing the serializer's static data before reopening means the worn item has to come
        // from what was stored, not from values still in memory.
        SetStatic(typeof(PlayerPrefsSerializer), "data", null);
        OpenOutfits();
        Assert.Equal("c1i1", Worn(1));
        Assert.Equal(0f, ((RegionAttachment)zensavik.skeleton.Skin.GetAttachment(1, "part1")).G);
        Assert.Empty(Headless.Exceptions);
    }

    CharacterSelection BuildCharacterScene()
    {
        CharacterListAsset list = ScriptableObject.CreateInstance<CharacterListAsset>();
        // Each character's preview is loaded from "Characters/" plus its internal name; only the
        // second character has an empty customization prefix.
        list.charList = new[] { "kaito", "daniel", "kaitoaya" }.Select(n => new CharacterAsset
        {
            internalName = n, previewAssetPath = "Characters/" + n, customizationPrefix = n == "daniel" ? "" : n
        }).ToArray();
        foreach (CharacterAsset c in list.charList)
        {
            // The preview prefabs are registered under those resource paths before the scene is
            // built.
            Headless.ResourceObjects[c.previewAssetPath] = Headless.CreatePrefab(c.internalName);
        }
        CharacterSelection selection = null;
        Headless.BuildScene(() =>
        {
            GameObject window = new GameObject("CharacterWindow");
            selection = window.AddComponent<CharacterSelection>();
            selection.charList = list;
            selection.previewWindow = new GameObject("Preview");
            selection.customizeButton = Child(window, "Customize");
            selection.titlePMCF = Child(window, "Title");
            selection.okButton = Child(window, "Ok");
            selection.buyButton = Child(window, "Buy");
            selection.buyNowText = Child(window, "BuyNow").AddComponent<Text>();
        });
        // One frame lets the selection run its start-up, which puts the first character's preview
        // in place.
        Headless.Frame();
        return selection;
    }

    [Fact]
    public void CharacterChoiceIsKeptAndAPaidCharacterAsksForAPurchase()
    {
        Boot();
        CharacterSelection selection = BuildCharacterScene();
        Assert.Equal("kaito(Clone)", selection.previewObject.name);
        // The buy text joins a localisation key with the price.
        Assert.Equal("POPUP_BUY_NOW - $0.99", selection.buyNowText.text);

        selection.ChangeCharacter(2);
        Assert.True(selection.okButton.activeSelf);
        // Confirming stores the chosen index, 2, under "selectedchar".
        selection.SetCharacter();
        Assert.Equal(2, PlayerPrefsSerializer.GetInt("selectedchar"));

        selection.ChangeCharacter(1);
        Assert.True(selection.buyButton.activeSelf);
        Assert.False(selection.okButton.activeSelf);
        Assert.False(selection.customizeButton.activeSelf);
        // Changing the character replaces the preview rather than adding another, so only one
        // clone of the second character is present.
        Assert.Single(selection.previewWindow.GetComponentsInChildren<Transform>(), t => t.name == "daniel(Clone)");
        selection.UnlockLastChoice();
        Headless.Run(1);
        Assert.Equal(new[] { "character_special" }, StoreStandIn.PurchaseRequests);
        // The store refused the unpaid purchase, so the paid character stays locked.
        Assert.False(SaveUtilities.PMCFUnlocked());

        // Reopened, the window shows the kept choice.
        selection.gameObject.SetActive(false);
        // Turning the window off and on again makes it show the stored choice, index 2, rather
        // than the last character browsed.
        selection.gameObject.SetActive(true);
        Assert.Equal("kaitoaya", selection.selectedChar.internalName);
        Assert.Empty(Headless.Exceptions);
    }

    void Buy(IAPManager store, System.Collections.IEnumerator purchase)
    {
        // The purchase coroutine runs on the store's own object; the test waits up to 10 for
        // waitingResult to clear, then one more frame so the result is applied.
        store.StartCoroutine(purchase);
        Assert.True(Headless.RunUntil(() => !store.waitingResult, 10));
        Headless.Frame();
    }

    [Fact]
    public void PurchasesGoToTheStoreAndAPaidOneIsRefusedByTheServerVerification()
    {
        Boot();
        IAPManager store = GlobalScript.Instance.inAppPurchaseManager;
        Buy(store, store.BuyFullVersion());
        Buy(store, store.BuyCusto("customization_special"));
        Buy(store, store.BuyAya());
        // Each purchase sends its own product id to the store, in the order the purchases were
        // made.
        Assert.Equal(new[] { "lih_premium", "customization_special", "character_aya" }, StoreStandIn.PurchaseRequests);
        Assert.False(store.success);
        Assert.False(SaveUtilities.HasFullVersion);

        using (StandInServer server = new StandInServer(System.IO.Path.Combine(DataFolder, "server")))
        {
            // The verification URL is pointed at the local server, so receipts are posted there.
            LihServerCommunication.lihServerMain = server.Url + "/lih";
            StoreStandIn.Paid.UnionWith(new[] { "lih_premium", "customization_special", "character_aya" });
            Buy(store, store.BuyFullVersion());
            Buy(store, store.BuyCusto("customization_special"));
            Buy(store, store.BuyAya());
            // All three paid purchases are each posted once for server verification; the answer
            // leaves every product locked and shows the failure message.
            Assert.Equal(3, server.Requests.Count(q => q == "POST /lih/iapVerification.php"));
            Assert.False(store.success);
            Assert.False(SaveUtilities.HasFullVersion);
            Assert.False(SaveUtilities.AyaUnlocked());
            Assert.Equal(0, PlayerPrefsSerializer.GetInt("customization_special"));
            Assert.Equal("Failed to purchase: unable to validate purchase", AndroidMessage.Shown.Last().message);
        }

        // Restore is an Apple store call.
        store.RestorePurchases();
        // On the default platform RestorePurchases sends no request.
        Assert.Equal(0, StoreStandIn.RestoreRequests);
        Headless.Platform = RuntimePlatform.IPhonePlayer;
        store.RestorePurchases();
        // On IPhonePlayer one restore request is made; the 16 s run gives the restore time to
        // finish and show its message.
        Headless.Run(16);
        Assert.Equal(1, StoreStandIn.RestoreRequests);
        Assert.Equal("Purchases restored!", IOSMessage.Shown.Last().title);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void StoreThatFailedToStartRefusesEveryPurchase()
    {
        // The failure has to be set before Boot, when the store is initialised.
        StoreStandIn.FailInitialization = InitializationFailureReason.NoProductsAvailable;
        Boot();
        IAPManager store = GlobalScript.Instance.inAppPurchaseManager;
        Buy(store, store.BuyFullVersion());
        // A store that failed to initialise sends no purchase request at all.
        Assert.Empty(StoreStandIn.PurchaseRequests);
        Assert.Contains(AndroidMessage.Shown, m => m.message == "Failed to initializestore: NoProductsAvailable");
    }
}
