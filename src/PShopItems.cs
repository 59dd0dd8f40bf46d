/*
 * Shop catalogue data for JsonUtility, with one store id per platform, a euro price and a
 * localised price string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Response from GET pShopItems
/// </summary>
[Serializable]
public class PShopItems
{
	public List<PShopItem> shopItems;
}

[Serializable]
public class PShopItem
{
	public string id;

	public string unityId;
	public string iOSId;
	public string googlePlayId;

	public string type;
	public string title;
	public string description;
	public string removeAds;
	public bool isActive;
	public string localisedPriceString;

	public float priceInEur;

	public PPic pic;

	public ProductType productType
	{
		get
		{
			// Any other type string, including null, falls to the default and gives Consumable;
			// "bundle", for example, maps to Consumable.
			switch(type)
			{
				case "subscription":
					return ProductType.Subscription;
				case "nonConsumable":
					return ProductType.NonConsumable;
				case "consumable":
				default:
					return ProductType.Consumable;
			}
		}
	}
}
