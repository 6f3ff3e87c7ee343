/*
 * Registers every id in SandboxLibrarySettings.NON_CONSUMABLE_IAPS as a non-consumable product in
 * Awake and starts Unity IAP with this component as its listener. Until OnInitialized stores the
 * controller and extensions, GetProduct returns null, purchases fail through onPurchaseFailed, and
 * restore reports false.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

// Sells the non-consumables of SandboxLibrarySettings; a completed purchase sets PlayerPrefs[id] = 1.
public class IapManager : MSingleton<IapManager>, IStoreListener
{
    public Action<string> onPurchased;
    public Action<string> onPurchaseFailed;

    IStoreController _controller;
    IExtensionProvider _extensions;

    public override void Awake()
    {
        // Runs first so the singleton's Instance is this component before initialization starts.
        base.Awake();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in SandboxLibrarySettings.NON_CONSUMABLE_IAPS)
        {
            builder.AddProduct(id, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public Product GetProduct(string id)
    {
        return _controller == null ? null : _controller.products.WithID(id);
    }

    public void BuyProductByID(string id)
    {
        Product product = GetProduct(id);
        if (product == null || !product.availableToPurchase)
        {
            Debug.Log("IapManager. Cannot buy " + id + ": store not ready or product unknown");
            onPurchaseFailed?.Invoke(id);
            return;
        }
        // The outcome arrives later, through ProcessPurchase or OnPurchaseFailed.
        _controller.InitiatePurchase(product);
    }

    public void RestorePurchases(Action<bool> callback)
    {
        if (_extensions == null)
        {
            callback?.Invoke(false);
            return;
        }
        // Restore goes through the Apple extension, and the callback receives the store's success
        // flag.
        _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            Debug.Log("IapManager. Restore finished: " + result);
            callback?.Invoke(result);
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        _extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IapManager. Store initialisation failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        PlayerPrefs.SetInt(id, 1);
        onPurchased?.Invoke(id);
        // Complete tells the store that the transaction is finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        // The product may be null, in which case the callbacks receive a null id.
        string id = product?.definition.id;
        Debug.Log("IapManager. Purchase of " + id + " failed: " + reason);
        onPurchaseFailed?.Invoke(id);
    }
}
