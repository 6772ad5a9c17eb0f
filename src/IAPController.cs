using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the remove-ads product through Unity IAP. Only a paid purchase, bought or restored, raises
/// OnIAPPurchase; failures are logged.
/// </summary>
public class IAPController : MonoSingleton<IAPController>, IStoreListener
{
    #region Events
    public delegate void IAPEvent(string productId);
    public static event IAPEvent OnIAPPurchase;
    #endregion

    /// <summary>
    /// Must match the id SettingsScreenController buys.
    /// </summary>
    private const string RemoveAdsID = "removeadsslopey";

    private IStoreController _store;
    private IExtensionProvider _extensions;

    #region MonoBehaviour
    private void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(RemoveAdsID, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }
    #endregion


    #region Public methods
    /// <summary>
    /// Null until the store has initialized or for an unknown id.
    /// </summary>
    public Product GetProduct(string id)
    {
        return _store != null ? _store.products.WithID(id) : null;
    }

    public void BuyItem(Product product)
    {
        if (_store == null || product == null)
        {
            Debug.Log("IAP purchase failed: store not ready or product unknown");
            return;
        }
        _store.InitiatePurchase(product);
    }

    /// <summary>
    /// Restored purchases come back through ProcessPurchase.
    /// </summary>
    public void RestorePurchases()
    {
        if (_extensions == null)
        {
            Debug.Log("IAP restore failed: store not ready");
            return;
        }
        _extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool success) =>
        {
            if (!success)
                Debug.Log("IAP restore failed");
        });
    }
    #endregion


    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _store = controller;
        _extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (OnIAPPurchase != null)
            OnIAPPurchase(e.purchasedProduct.definition.id);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("IAP purchase of " + product.definition.id + " failed: " + reason);
    }
    #endregion
}
