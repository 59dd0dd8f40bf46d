/*
 * Shows one shop entry with its bold title, description, price and image, and reports clicks
 * through onClick, which must be set before any click because it is called without a null check.
 */
using System;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text price;
    [SerializeField]
    private ImageURL img;

    private PShopItem shopItem;
   
    public Action<PShopItem> onClick;

    public void Setup(PShopItem shopItem)
    {
        this.shopItem = shopItem;

        description.text = "<b>" + shopItem.title + "</b>";
        description.text += "\n" + shopItem.description;

        // A localised store price comes first; otherwise a euro price with two decimals is shown,
        // so 4.5 becomes "€ 4.50", and a price of 0 shows the unavailable text.
        if (string.IsNullOrEmpty(shopItem.localisedPriceString))
        {
            if (shopItem.priceInEur == 0)
            {
                price.text = LanguageManager.Get("price_unavailable");
            }
            else
            {
                price.text = string.Format("€ {0:n2}", shopItem.priceInEur);
            }
        }
        else
        {
            price.text = shopItem.localisedPriceString;
        }

        img.Initialise(shopItem.pic, saveLocally: true);
    }

    public void OnClick()
    {
        MasterSoundController.instance.PlayClick();
        onClick(shopItem);
    }
}
