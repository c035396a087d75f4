/*
 * Sells the characters and the extras through Unity IAP, keyed by product IDs built from the app
 * identifier plus a postfix. Start registers one non-consumable product per char plus the three
 * extras, and Unity IAP calls back OnInitialized, which stores the controller that buying and
 * price lookups need. A purchase hides the screen, goes through the store, then through the
 * verifier's success, failure or server-error callback. On success the product is granted in
 * StatePersister and confirmed, and every outcome, including a failed purchase, raises the unhide
 * event.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the characters and the extras through the store. A delivered product is checked by
/// InAppVerifier at StatePersister.InAppVerifyLevel before it is granted; the screen is hidden while
/// a purchase runs and shown again whatever the outcome.
/// </summary>
public class InAppManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These postfixes must match the ones the scene prices and the upgrade-screen buttons use,
    /// since OnVerified compares the delivered product's postfix against them.
    /// </summary>
    private const string kRemoveAdsPostfix = "removeads";
    private const string kUnlockAllPostfix = "unlockall";
    private const string kUnlockAllRemoveAdsPostfix = "unlockallremoveads";

    public event Action OnBought;
    public event Action OnNeedToHideScreen;
    public event Action OnNeedToUnHideScreen;

    [SerializeField]
    private InAppVerifier _verifier;

    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private StatePersister _sp;

    /// <summary>
    /// Registers itself in the Toolbox singleton so other objects can reach it without a scene
    /// reference.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Singleton<Toolbox>.Instance.inAppManager = this;
    }

    /// <summary>
    /// The char list is read here rather than in Awake, after StatePersister has had its own Awake;
    /// product order follows the chars array.
    /// </summary>
    void Start()
    {
        _sp = Singleton<Toolbox>.Instance.statePersister;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < _sp.chars.Length; i++)
        {
            builder.AddProduct(ProductId(_sp.chars[i].iapPostfix), ProductType.NonConsumable);
        }
        builder.AddProduct(ProductId(kRemoveAdsPostfix), ProductType.NonConsumable);
        builder.AddProduct(ProductId(kUnlockAllPostfix), ProductType.NonConsumable);
        builder.AddProduct(ProductId(kUnlockAllRemoveAdsPostfix), ProductType.NonConsumable);
        // Initialization is asynchronous; until OnInitialized runs, _controller is null, so
        // BuyProduct only logs and GetPrice returns an empty string.
        UnityPurchasing.Initialize(this, builder);
    }

    #region PUBLIC METHODS

    public void BuyCharByName(string iapPostfix)
    {
        BuyProduct(iapPostfix);
    }

    public void BuyRemoveAds()
    {
        BuyProduct(kRemoveAdsPostfix);
    }

    public void BuyUnlockAll()
    {
        BuyProduct(kUnlockAllPostfix);
    }

    public void BuyRemoveUnlock()
    {
        BuyProduct(kUnlockAllRemoveAdsPostfix);
    }

    /// <summary>
    /// Does nothing before initialization; the restore result is only logged.
    /// </summary>
    public void RestorePurchases()
    {
        if (_extensions != null)
        {
            _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
                MyDebug.Log("IAP: Restore finished: " + result));
        }
    }

    public string GetPriceForChar(string iapPostfix)
    {
        return GetPrice(iapPostfix);
    }

    public string GetPriceForRemoveAds()
    {
        return GetPrice(kRemoveAdsPostfix);
    }

    public string GetPriceForUnlockAll()
    {
        return GetPrice(kUnlockAllPostfix);
    }

    public string GetPriceForUnlockAllRemoveAds()
    {
        return GetPrice(kUnlockAllRemoveAdsPostfix);
    }

    #endregion

    #region STORE LISTENER

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        MyDebug.Log("IAP: Store initialized");
        _controller = controller;
        _extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        MyDebug.Log("IAP: Store initialization failed: " + error);
    }

    /// <summary>
    /// The verification strength is StatePersister's integer level cast to the verifier's enum, so
    /// the two must keep matching values.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Stays pending until the verifier answers; a granted product is confirmed then.
        _verifier.VerifyPurchaseAndroidGoogle(e.purchasedProduct, OnVerified, OnVerifyFailed, OnVerifyServerError,
            (InAppVerifier.VerificationStrenght)_sp.InAppVerifyLevel);
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        MyDebug.Log("IAP: Purchase of " + product.definition.id + " failed: " + reason);
        UnHideScreen();
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// When the store isn't ready it returns before raising the hide event, so no unhide is owed.
    /// </summary>
    private void BuyProduct(string postfix)
    {
        if (_controller == null)
        {
            MyDebug.Log("IAP: Store not initialized");
            return;
        }
        if (OnNeedToHideScreen != null)
        {
            OnNeedToHideScreen();
        }
        _controller.InitiatePurchase(ProductId(postfix));
    }

    /// <summary>
    /// Strips the identifier prefix: with identifier "app.id", "app.id.removeads" minus the 7
    /// characters of "app.id." leaves "removeads". Any postfix that is not an extra is treated as a
    /// char. The grant comes before ConfirmPendingPurchase, and OnBought fires before the screen is
    /// shown again.
    /// </summary>
    private void OnVerified(Product product)
    {
        string postfix = product.definition.id.Substring(ProductId(string.Empty).Length);
        MyDebug.Log("IAP: Granting " + postfix);
        if (postfix == kRemoveAdsPostfix)
        {
            _sp.RemoveAllAdsBought = true;
        }
        else if (postfix == kUnlockAllPostfix)
        {
            _sp.UnlockAllHeroesBought = true;
            _sp.OpenAllChars();
        }
        else if (postfix == kUnlockAllRemoveAdsPostfix)
        {
            _sp.UnlockAllHeroesRemoveAdsBought = true;
            _sp.OpenAllChars();
        }
        else
        {
            _sp.OpenCharByIAPPostfix(postfix);
            _sp.CheckIfNeedToEnableSpecialForChar(postfix);
        }
        _controller.ConfirmPendingPurchase(product);
        if (OnBought != null)
        {
            OnBought();
        }
        UnHideScreen();
    }

    /// <summary>
    /// The purchase is not confirmed here, only logged, and the screen comes back.
    /// </summary>
    private void OnVerifyFailed(Product product)
    {
        MyDebug.Log("IAP: Verification failed for " + product.definition.id);
        UnHideScreen();
    }

    private void OnVerifyServerError(Product product)
    {
        MyDebug.Log("IAP: Verification server error for " + product.definition.id);
        UnHideScreen();
    }

    private void UnHideScreen()
    {
        if (OnNeedToUnHideScreen != null)
        {
            OnNeedToUnHideScreen();
        }
    }

    private string GetPrice(string postfix)
    {
        if (_controller == null)
        {
            return string.Empty;
        }
        return _controller.products.WithID(ProductId(postfix)).metadata.localizedPriceString;
    }

    /// <summary>
    /// For example, identifier "app.id" and postfix "kid" give "app.id.kid"; an empty postfix gives
    /// the prefix alone, which OnVerified uses for its length.
    /// </summary>
    private static string ProductId(string postfix)
    {
        return Application.identifier + "." + postfix;
    }

    #endregion
}
