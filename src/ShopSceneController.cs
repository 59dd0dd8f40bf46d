/*
 * Runs the shop scene. It loads the item list from the server, initialises the purchaser with it
 * and, once the store is ready, lays out a row for each item the store knows. Rows are kept in a
 * pool and reused on every refresh. A click starts a store purchase, and a successful one is sent
 * to the server with its receipt data. Once the server accepts it, the club is updated, analytics
 * are logged and the whole list is loaded again. The purchasing flag allows one purchase at a time
 * and is cleared in each outcome handled here.
 */
using System.Collections.Generic;
using ExtensionMethods;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ShopSceneController : SceneController
{
    [SerializeField] private RectTransform container;
    [SerializeField] private GameObject shopItemGO;

    private Purchaser _purchaser;
    private Purchaser purchaser
    {
        get
        {
            // Cached on first use; the Purchaser component must sit on the same GameObject.
            if (_purchaser == null)
                _purchaser = GetComponent<Purchaser>();
            return _purchaser;
        }
    }

    private PShopItems shopItemsList;
    private List<ShopItem> unusedShopItems = new List<ShopItem>();

    private bool purchasing = false;

    void Start()
    {
        GameManager.instance.login.LoginLocalUser();
    }

    public void Initialise()
    {
        GetShopItems();
    }

    private ShopItem GetShopItem()
    {
        ShopItem item = null;
        if (unusedShopItems.Count > 0)
        {
            // A reused row is enabled again and moved to the end of the container, so it comes
            // after the rows already placed in this pass.
            item = unusedShopItems.Pop();
            item.gameObject.SetActive(true);
            item.gameObject.transform.SetAsLastSibling();
        }
        else
        {
            var go = Instantiate(shopItemGO, container);
            item = go.GetComponent<ShopItem>();
        }

        return item;
    }

    private void GetShopItems()
    {
        GameManager.ShowLoading();

        ShopHTTPCalls.GetShopItems((shopItemsList) =>
        {
            this.shopItemsList = shopItemsList;
            // On failure the purchaser passes an InitializationFailureReason as the object, which
            // is why the failure branch can cast obj.
            purchaser.Initialise(shopItemsList.shopItems, (success, obj) =>
            {
                if (success)
                {
                    GameManager.CloseLoading();
                    SetupShopItems();
                }
                else
                {
                    // On store failure an error dialog shows the reason text, and closing it goes
                    // to the home scene.
                    string mainMessage = LanguageManager.Get("failed_shop_init");
                    string detailMessage = LanguageManager.Get("notif_failed_shop_init");
                    string er = obj.ToString();
                    GameManager.ShowError(mainMessage, detailMessage, (o) =>
                    {
                        NavigationManager.ToHome();
                    }, null, er);
                    Debug.LogError("Failed to init Unity IAP. Reason: " + ((InitializationFailureReason)obj).ToString());
                }
            });
        });
    }

    /// <summary>
    /// Every row on show goes back to the pool and is hidden first, so a refresh after a purchase
    /// does not duplicate entries.
    /// </summary>
    private void SetupShopItems()
    {
        foreach (Transform child in container)
        {
            var item = child.GetComponent<ShopItem>();
            // Only active rows go into the pool, so rows that are already pooled and hidden are
            // not added a second time.
            if (item && item.gameObject.activeSelf)
            {
                unusedShopItems.Add(item);
                item.gameObject.SetActive(false);
            }
        }

        foreach (var item in shopItemsList.shopItems)
        {
            var product = purchaser.GetProduct(item.unityId);
            // Items with no store product are skipped, so the shop lists only what can be bought.
            if (product == null)
                continue;

            // Copying the store's localised price into the item lets ShopItem show it in place of
            // the euro price.
            item.localisedPriceString = product.metadata.localizedPriceString;

            var shopItem = GetShopItem();
            shopItem.onClick = ShopItemClicked;
            shopItem.Setup(item);
        }
    }

    private void ShopItemClicked(PShopItem shopItem)
    {
        if (purchasing)
        {
            Debug.LogError("Already Purchasing Item");
            return;
        }

        GameManager.ShowLoadingWithoutSafety();

        purchasing = true;
        // The current coin and money balances are stored as before-values for analytics ahead of
        // the purchase.
        FirebaseAnalyticsController.AddBeforeVariable("coinBefore", user.club.pCoinsBalance.ToString());
        FirebaseAnalyticsController.AddBeforeVariable("dollarBefore", user.club.pFinancialBalance.ToString());

        purchaser.BuyProductID(shopItem.unityId, (args) =>
        {
            // The purchaser keeps only the latest callbacks, so the reported product is checked
            // against the clicked one before the server is told.
            if (args.purchasedProduct.definition.id == shopItem.unityId)
            {
                GameManager.ShowLoading();
                ShopHTTPCalls.BuyShopItem(shopItem, args,
                    (club) =>
                    {
                        user.UpdateUserClub(club);
                        purchasing = false;
                        FirebaseAnalyticsController.RegisterPurchase(shopItem.unityId,
                                args.purchasedProduct.metadata.localizedPrice.ToString(),
                                args.purchasedProduct.metadata.isoCurrencyCode,
                                args.purchasedProduct.transactionID,
                                user.club.pCoinsBalance.ToString(),
                                user.club.pFinancialBalance.ToString());

                        GameManager.ShowMessage(LanguageManager.Get("thank_you"),
                            LanguageManager.Format("purchased_item", shopItem.title), LanguageManager.Format("continue"), string.Empty, string.Empty, (obj) =>
                            {
                                // Reloading the list also runs purchaser initialisation again and
                                // rebuilds the rows from the pool.
                                GetShopItems();
                            });
                    },
                    (failBody) => 
                    {
                        try {
                            FirebaseAnalyticsController.RegisterPurchaseError(shopItem.unityId,
                                args.purchasedProduct.metadata.localizedPrice.ToString(),
                                args.purchasedProduct.metadata.isoCurrencyCode,
                                args.purchasedProduct.transactionID,
                                user.club.pCoinsBalance.ToString(),
                                user.club.pFinancialBalance.ToString(),
                                failBody);
                        }
                        catch {
                            Debug.LogError("Failed to send Buy IAP Failed Firebase Event");
                         }

                        purchasing = false;
                    });
            }
            else
            {
                GameManager.CloseLoading();
                Debug.LogError("Unrecognised purchased item: " + args.purchasedProduct.definition.id);
                purchasing = false;
            }
        }, (product, reason) =>
        {
            // The product is null when the purchaser fails before reaching the store; any
            // exception while sending analytics is caught, so the error dialog and the flag reset
            // still run.
            try
            {
                FirebaseAnalyticsController.RegisterPurchaseError(shopItem.unityId,
                    product.metadata.localizedPrice.ToString(),
                    product.metadata.isoCurrencyCode,
                    product.transactionID,
                    user.club.pCoinsBalance.ToString(),
                    user.club.pFinancialBalance.ToString(),
                    reason.ToString());
            }
            catch { Debug.LogError("Failed to send Buy IAP Failed Firebase Event"); }

            GameManager.ShowError(LanguageManager.Get("fail_purchase_item"), LanguageManager.Get("notif_fail_purchase"), null, null, string.Empty);
            // Falls back to the clicked item's id when no product was reported.
            Debug.LogErrorFormat("Unable to Purchase item:\nID: {0}\nReason{1}", product != null ? product.definition.id : shopItem.unityId, reason);
            purchasing = false;
        });
    }
}
