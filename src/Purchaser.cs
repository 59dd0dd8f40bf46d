/*
 * Wraps Unity IAP for the shop. Initialise registers each shop item under its Unity id, with its
 * App Store and Google Play ids, then starts store initialisation and reports the result through
 * the given callback. The controller and extension provider are static, so once one instance has
 * initialised, every instance can look up and buy products. BuyProductID stores the caller's
 * callbacks and starts a purchase, which ends in ProcessPurchase or OnPurchaseFailed. Each call
 * replaces the previous callbacks, so only the latest caller hears the result.
 */
using UnityEngine.Purchasing;
using UnityEngine;
using System.Collections.Generic;
using System;

public class Purchaser : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Called with true and the string "init" on success, or with false and the
    /// InitializationFailureReason on failure; callers cast the object to match.
    /// </summary>
    private Action<bool, object> onInitialised;
    private Action<PurchaseEventArgs> onSuccess;
    private Action<Product, PurchaseFailureReason> onFail;

    public void Initialise(List<PShopItem> shopItems, Action<bool, object> onInitialised)
    {
        this.onInitialised = onInitialised;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var item in shopItems)
        {
            builder.AddProduct(item.unityId, item.productType, new IDs
            {
                { item.iOSId, AppleAppStore.Name },
                { item.googlePlayId, GooglePlay.Name }
            });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both references are set together in OnInitialized, so if either is null, initialisation
        // has not succeeded.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public Product GetProduct(string productId)
    {
        if (m_StoreController != null && m_StoreController.products != null)
            return m_StoreController.products.WithID(productId);

        return null;
    }

    public void BuyProductID(string productId, Action<PurchaseEventArgs> onSuccess, Action<Product, PurchaseFailureReason> onFail)
    {
        this.onSuccess = onSuccess;
        this.onFail = onFail;

        if (IsInitialized())
        {
            Product product = GetProduct(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                // Reports failure at once with a null product and reason Unknown, so onFail
                // handlers must allow for a null product.
                if (onFail != null)
                    onFail(null, PurchaseFailureReason.Unknown);
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            if (onFail != null)
                onFail(null, PurchaseFailureReason.Unknown);
        }
    }

    // IStoreListener implementations
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        if (onInitialised != null)
            onInitialised(true, "init");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if (onInitialised != null)
            onInitialised(false, error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        if (onSuccess != null)
            onSuccess(args);

        // Complete tells Unity IAP that the purchase is finished, so it is not delivered again on
        // a later start; the server is told about it inside onSuccess.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        if (onFail != null)
            onFail(product, failureReason);
    }
}
