/*
 * Loads the shop catalogue and reports store purchases to the backend. GetShopItems parses the
 * item list or shows an error dialog that returns to the home screen. The public BuyShopItem
 * builds a JSON description of the purchase from the store's PurchaseEventArgs. The private
 * overload encrypts that whole text and sends it as the string value of transactionDetails, which
 * resolves to a PClub or a failure.
 */
using System;
using System.Text;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class ShopHTTPCalls {

    public static void GetShopItems(Action<PShopItems> onComplete) {
        // An empty string sends no query.
        HTTPCall.APIGet("shop/items", string.Empty,//api/v6/shop/items
            (bool success, System.Collections.Generic.Dictionary<string, string> header, string body) => {
                if (success) {
                    try {
                        PShopItems items = JsonUtility.FromJson<PShopItems>(body);
                        // Exceptions from onComplete also reach the catch and show the same
                        // dialog.
                        onComplete(items);
                    } catch (Exception e) {
                        GameManager.ShowErrorException(LanguageManager.Get("fail_shop_items"), e, body, "defaultErrorMessage", (a) => {NavigationManager.ToHome();});
                    }
                } else {
                    GameManager.ShowError(LanguageManager.Get("fail_shop_items"), body, (a) => { NavigationManager.ToHome(); });
                }
            });
    }


    public static void BuyShopItem(PShopItem shopItem, PurchaseEventArgs product, Action<PClub> onSuccess, Action<string> onFail) {
        // price is written unquoted from localizedPrice, and store is always "playStore".
        var param = string.Format("{{\"itemId\":\"{0}\",\"transactionId\":\"{1}\",\"currency\":\"{2}\",\"price\":{3},\"store\":\"{4}\"}}", JsonEscape(shopItem.id), JsonEscape(product.purchasedProduct.transactionID), JsonEscape(product.purchasedProduct.metadata.isoCurrencyCode), product.purchasedProduct.metadata.localizedPrice, "playStore");
        BuyShopItem(param, onSuccess, onFail);
    }

    private static void BuyShopItem(string parameters, Action<PClub> onSuccess, Action<string> onFail) {
        UnityEngine.Debug.Log("Shop item parameters:\n" + parameters);
        // The text logged above is the plain JSON; only the encrypted form is sent.
        parameters = AESEncryption.EncryptText(parameters);
        HTTPCall.APIPut("shop/pclubs/default/transactions", string.Format("{{\"transactionDetails\":\"{0}\"}}", parameters),
            (bool success, System.Collections.Generic.Dictionary<string, string> headers, string body) => {
                if (success) {
                    try {
                        PClub club = JsonUtility.FromJson<PClub>(body);
                        // A parsed club that is not valid shows a dialog but calls neither
                        // onSuccess nor onFail.
                        if (success && club.IsValid) {
                            onSuccess(club);
                        } else {
                            GameManager.ShowErrorException(LanguageManager.Get("purchase_made"), null, body, LanguageManager.Get("notif_fail_purchase_reload"), null, null, "NoIdentity");
                        }
                    } catch (Exception e) {
                        GameManager.ShowErrorException(LanguageManager.Get("purchase_made"), e, body, LanguageManager.Get("notif_fail_purchase_reload"));
                        // onFail is optional here and on a failed request; the dialog is shown
                        // either way.
                        if (onFail != null) onFail(body);
                    }
                } else {
                    UnityEngine.Debug.Log(body);
                    GameManager.ShowError(LanguageManager.Get("fail_purchase"), body);
                    if (onFail != null) onFail(body);
                }

            }
        );
    }

    /// <summary>
    /// Same escaping as HTTPCall.JsonEscape.
    /// </summary>
    private static string JsonEscape(string s) {
        if (s == null) return null;
        StringBuilder sb = new StringBuilder(s.Length);
        foreach (char ch in s) {
            if (ch == '"') { sb.Append("\\\""); }
            else if (ch == '\\') { sb.Append("\\\\"); }
            else if (ch < 0x20) { sb.Append("\\u").Append(((int)ch).ToString("x4")); }
            else { sb.Append(ch); }
        }
        return sb.ToString();
    }

}
