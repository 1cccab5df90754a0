/*
 * Sets up Unity IAP from the inspector-configured product list, starts purchases and restores, and
 * sends each completed purchase to a remote server for checking before unlocking content. A Buy
 * coroutine shows the preloader, calls BuyProductID, then polls waitingResult; the store answers
 * through ProcessPurchase or OnPurchaseFailed. ProcessPurchase hands known products to
 * VerifPurchase, which posts the receipt and sets success and waitingResult. The store controller
 * and extension provider are static, so once they are set, later instances skip initialization in
 * Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using PlayerPrefs = PlayerPrefsSerializer;

public class IAPManager : MonoBehaviour, IStoreListener
{
    private static string kProductIDCustoNormal = "customization_unlock";

    private static string kProductIDCustoSpecial = "customization_special";

    private static string kProductIDCharacterSpecial = "character_special";

    private static string kProductIDAya = "character_aya";

    private static string kProductNameAppleCustoNormal = "customization_unlock";

    private static string kProductNameAppleCustoSpecial = "customization_special";

    private static string kProductNameAppleCharacterSpecial = "character_special";


    private static string kProductNameGooglePlayCustoNormal = "customization_unlock";

    private static string kProductNameGooglePlayCustoSpecial = "customization_special";

    private static string kProductNameGooglePlayCharacterSpecial = "character_special";

    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Each entry becomes one store product in InitializePurchasing; custo entries also feed the
    /// custoId map.
    /// </summary>
    public InAppProduct[] iapProducts;
    /// <summary>
    /// Stays true while a purchase is in flight; it is cleared by BuyProductID's failure paths,
    /// OnPurchaseFailed, ProcessPurchase's unknown-product branch or the end of VerifPurchase.
    /// </summary>
    public bool waitingResult;
    /// <summary>
    /// Reset to false by every BuyProductID call; VerifPurchase is the only place that can set it
    /// true.
    /// </summary>
    public bool success;

    private void Start()
    {
        // The controller is static, so a second instance created after a successful initialization
        // does not register the products again.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Rebuilt on every initialization attempt, before any product is registered, so
        // ProcessPurchase can look products up once the store starts calling back.
        custoId = new Dictionary<string, string>();
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("GOOGLE_PLAY_PUBLIC_KEY_PLACEHOLDER");

        foreach (var p in iapProducts)
        {
            // Products with an Apple name are registered under both stores; otherwise only the
            // lowercased Google name is mapped, so the product exists only on Google Play.
            if (p.productNameApple != string.Empty)
            {
                builder.AddProduct(p.productIdName, p.consumable ? ProductType.Consumable : ProductType.NonConsumable, new IDs(){
                    {
                        p.productNameApple, new string[] {
                            AppleAppStore.Name
                        }
                    },
                    {
                        p.productNameGoogle.ToLower(), new string[] {
                            GooglePlay.Name
                        }
                    }
                });
            }
            else
            {
                builder.AddProduct(p.productIdName, p.consumable ? ProductType.Consumable : ProductType.NonConsumable, new IDs(){
                    {
                        p.productNameGoogle.ToLower(), new string[] {
                            GooglePlay.Name
                        }
                    }
                });
            }

            if (p.custo)
            {
                // Maps the store product id to the PlayerPrefs key set on unlock; Dictionary.Add
                // throws if two custo entries share a productIdName.
                custoId.Add(p.productIdName, p.custoName);
            }
        }
        // Initialization finishes asynchronously through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public IEnumerator BuyCustoNormal()
    {
        GlobalScript.ShowPreloader();
        BuyProductID(kProductIDCustoNormal);
        // Skipping one frame first lets a purchase that failed synchronously in BuyProductID
        // (waitingResult already false) fall straight through to hiding the preloader.
        yield return null;
        while (waitingResult)
        {
            yield return null;
        }
        GlobalScript.HidePreloader();
    }

    public IEnumerator BuyCusto(string id)
    {
        GlobalScript.ShowPreloader();
        BuyProductID(id);
        yield return null;
        while (waitingResult)
        {
            yield return null;
        }
        GlobalScript.HidePreloader();
    }

    public IEnumerator BuyCustoSpecial()
    {
        GlobalScript.ShowPreloader();
        BuyProductID(kProductIDCustoSpecial);
        yield return null;
        while (waitingResult)
        {
            yield return null;
        }
        GlobalScript.HidePreloader();
    }

    public IEnumerator BuyFullVersion()
    {
        GlobalScript.ShowPreloader();
        BuyProductID("lih_premium");
        yield return null;
        while (waitingResult)
        {
            yield return null;
        }
        GlobalScript.HidePreloader();
        // Of the Buy coroutines, only this one shows a localized error when the purchase did not
        // succeed.
        if (!success)
        {
            AndroidMessage.Create(I2.Loc.ScriptLocalization.GetOrTerm("EDITOR_ERROR", "Error", true), "");
        }
    }

    public IEnumerator BuySpecialCharacter()
    {
        GlobalScript.ShowPreloader();
        BuyProductID(kProductIDCharacterSpecial);
        yield return null;
        while (waitingResult)
        {
            yield return null;
        }
        GlobalScript.HidePreloader();
    }

    public IEnumerator BuyAya()
    {
        GlobalScript.ShowPreloader();
        BuyProductID(kProductIDAya);
        yield return null;
        while (waitingResult)
        {
            yield return null;
        }
        GlobalScript.HidePreloader();
    }

    public string GetProductInfo(string productId)
    {
        Product product = m_StoreController.products.WithID(productId);
        // Returns the store's localized price text, or an empty string when the id is not a
        // registered product.
        return product != null ? product.metadata.localizedPriceString : string.Empty;
    }

    public bool ProductExists(string productId)
    {
        if (!IsInitialized())
        {
            return false;
        }
        // A lookup that throws is reported as a missing product rather than propagated.
        try
        {
            return !(m_StoreController.products.WithID(productId) == null);
        }
        catch
        {
            return false;
        }
    }

    private void BuyProductID(string productId)
    {
        // After a failed initialization no purchase is attempted; both flags are cleared so a
        // waiting Buy coroutine stops at once.
        if (initFail)
        {
            success = false;
            waitingResult = false;
            AndroidMessage.Create("Error", "Failed to initializestore: " + failReason);
            return;
        }

        success = false;
        // Set before InitiatePurchase so the Buy coroutine keeps waiting until a store callback or
        // VerifPurchase clears it.
        waitingResult = true;
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                // Each failing branch below clears waitingResult itself, since no store callback
                // will follow.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    waitingResult = false;
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                waitingResult = false;
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            waitingResult = false;
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // StartCoroutine runs the preloader up to its first yield immediately, so its reset of
            // restoreSuccess and the 4-second deadline happen before RestoreTransactions and
            // cannot overwrite the callback's values.
            StartCoroutine(RestorePurchasesPreloader());
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                // The callback extends the preloader: if it fires 2 seconds in, the preloader
                // stays until 17 seconds after start.
                restoreEndTime = Time.unscaledTime + 15f;
                restoreSuccess = true;
                Debug.Log("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public IEnumerator RestorePurchasesPreloader()
    {
        GlobalScript.ShowPreloader();
        restoreSuccess = false;
        // Without the callback the preloader closes after 4 seconds and no message is shown.
        restoreEndTime = Time.unscaledTime + 4f;
        while (Time.unscaledTime < restoreEndTime)
        {
            yield return null;
        }
        GlobalScript.HidePreloader();
        if (restoreSuccess)
        {
            IOSMessage.Create(I2.Loc.ScriptLocalization.GetOrTerm("PURCHASES_RESTORED", "Purchases restored!", true), "");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        initFail = false;
        CheckPurchases();
    }

    public void CheckPurchases()
    {

    }
    private string GetHex()
    {
        string s = SystemInfo.deviceUniqueIdentifier;
        string t = "00112233445566778899aabbccddeeff"; // placeholder keys, in hex as XorWith reads them
        string u = "ffeeddccbbaa99887766554433221100";
        // Builds the device value sent as "dev" by combining the device's unique identifier with
        // two fixed strings through Extensions.XorWith.
        return Extensions.XorWith(s,Extensions.XorWith(u,t));
    }
    /// <summary>
    /// Shared restore state: RestorePurchasesPreloader waits on restoreEndTime and reports only if
    /// restoreSuccess was set by the Apple callback.
    /// </summary>
    private float restoreEndTime;
    private bool restoreSuccess;
    private Dictionary<string,string> custoId;
    private bool initFail;
    private string failReason = string.Empty;
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Recorded so the next BuyProductID call can report the reason instead of purchasing.
        initFail = true;
        failReason = error.ToString();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Customization, special character, Aya and premium products all go to server
        // verification; any other product id ends the wait as a failure.
        if (custoId.ContainsKey(args.purchasedProduct.definition.id))
        {
            StartCoroutine(VerifPurchase(args));
        }
        else if (string.Equals(args.purchasedProduct.definition.id, kProductIDCharacterSpecial, StringComparison.Ordinal)) 
        {
            StartCoroutine(VerifPurchase(args));
        }
        else if (string.Equals(args.purchasedProduct.definition.id, kProductIDAya, StringComparison.Ordinal))
        {
            StartCoroutine(VerifPurchase(args));
        }
        else if (string.Equals(args.purchasedProduct.definition.id, "lih_premium", StringComparison.Ordinal))
        {
            StartCoroutine(VerifPurchase(args));
        }
        else
        {
            success = false;
            waitingResult = false;
        }
        // Returns Complete immediately, so the store finishes the transaction while VerifPurchase
        // is still running.
        return PurchaseProcessingResult.Complete;
    }

    public int GetStatus(string receipt)
    {
        try
        {
            // The receipt is nested JSON: Payload is itself a JSON string whose "json" field holds
            // the purchase data with purchaseState.
            var node=SimpleJSON.JSON.Parse(receipt);
            var a=SimpleJSON.JSON.Parse(node["Payload"]);
            var b=SimpleJSON.JSON.Parse(a["json"]);
            int resu=b["purchaseState"].AsInt;
            return resu;
        }
        catch
        {
            // A receipt that fails to parse yields 0, the same value VerifPurchase accepts, so the
            // server request goes ahead in that case.
            return 0;
        }
    }

    public IEnumerator VerifPurchase(PurchaseEventArgs args)
    {
        // A sorted dictionary fixes the field order (data, dev, sig) so the form fields and the
        // MakeHash input come out in the same key order on every call.
        SortedDictionary<string, string> dicParams = new SortedDictionary<string, string>();
        // Needs a receipt whose purchaseState is 0; otherwise the request is skipped and the
        // purchase is reported as failed.
        if (args.purchasedProduct.hasReceipt && GetStatus(args.purchasedProduct.receipt) == 0)
        {
            var node = SimpleJSON.JSON.Parse(args.purchasedProduct.receipt);
            string payload = node["Payload"];
            node = SimpleJSON.JSON.Parse(payload);
            string temp = node["signature"];
            dicParams.Add("sig", temp);
            temp = node["json"];
            dicParams.Add("data", temp);
            dicParams.Add("dev", GetHex());
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> kvp in dicParams)
            {
                // An empty signature or data value is sent as "NULL" in the form, while MakeHash
                // receives the dictionary with the raw value.
                form.AddField(kvp.Key, string.IsNullOrEmpty(kvp.Value) ? "NULL" : kvp.Value);
            }
            form.AddField("hash", LihServerCommunication.Instance.MakeHash(dicParams));
            WWW www = new WWW(LihServerCommunication.lihServerMain + "/iapVerification.php", form);
            yield return www;
            // Only a reply longer than 10 bytes and shorter than 40 characters is checked against
            // the MD5 of the lowercased device identifier.
            if (www.size > 10 && www.text.Length < 40)
            {
                // The first branch whose product matches and whose reply equals that MD5 writes
                // the unlock; a match on neither leads to the failure branch.
                if (custoId.ContainsKey(args.purchasedProduct.definition.id) && LihServerCommunication.Md5(SystemInfo.deviceUniqueIdentifier.ToLower()) == www.text)
                {
                    PlayerPrefs.SetInt(custoId[args.purchasedProduct.definition.id],1);
                    PlayerPrefs.Save();
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDCharacterSpecial, StringComparison.Ordinal) && LihServerCommunication.Md5(SystemInfo.deviceUniqueIdentifier.ToLower()) == www.text)
                {
                    SaveUtilities.UnlockPMCF();
                }
                else if (string.Equals(args.purchasedProduct.definition.id, kProductIDAya, StringComparison.Ordinal) && LihServerCommunication.Md5(SystemInfo.deviceUniqueIdentifier.ToLower()) == www.text)
                {
                    PlayerPrefs.SetInt("aya_unlocked", 1);
                    PlayerPrefs.Save();
                }
                else if (string.Equals(args.purchasedProduct.definition.id,"lih_premium",StringComparison.Ordinal) && LihServerCommunication.Md5(SystemInfo.deviceUniqueIdentifier.ToLower()) == www.text)
                {
                    SaveUtilities.UnlockFull();
                }
                else
                {
                    success = false;
                    waitingResult = false;
                }
            }
            else
            {
                success = false;
                waitingResult = false;
            }
            waitingResult = false;
            // This reassignment decides the final result, replacing whatever the branches above
            // set, from the same MD5 comparison alone.
            success = (LihServerCommunication.Md5((SystemInfo.deviceUniqueIdentifier.ToLower())) == www.text);
        }
        else
        {
            // Reached when there is no receipt or its purchaseState is not 0.
            success = false;
        }
        if (!success)
        {
            AndroidMessage.Create("Error during purchase","Failed to purchase: unable to validate purchase");
        }
        // Cleared on every path so the Buy coroutine waiting on this purchase can hide the
        // preloader.
        waitingResult = false;
        yield return null;
    }
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Ends the wait without touching success, which BuyProductID already reset to false.
        waitingResult = false;
        AndroidMessage.Create("Error during purchase", "Failed to purchase: " + failureReason);
    }
    /// <summary>
    /// Serializable so Unity can fill iapProducts from the inspector.
    /// </summary>
    [Serializable]
    public class InAppProduct {
        public string productIdName;

        public string productNameApple;

        public string productNameGoogle;

        public bool consumable;

        /// <summary>
        /// When true, InitializePurchasing maps productIdName to custoName, the PlayerPrefs key
        /// VerifPurchase sets to 1 on a verified purchase.
        /// </summary>
        public bool custo;

        public string custoName;

        public InAppProduct()
        { }
    }
}
