// Stand-in for the Unity player's WheelMiniGame scene (see SceneList.cs).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneList
{
    static void WheelMiniGame()
    {
        Common();
        var game = Fill(Make<WheelMiniGameController>("WheelMiniGame"));
        Add<SwipeManager>(game.gameObject);
        Under(GO(game, "portrait_Btn"), game, "freeSpin_Portrait", "freeSpinLeft_Portrait");
        Under(GO(game, "landscape_Btns"), game, "freeSpin_Landscape", "freeSpinLeft_Landscape");
        Click(game, "freeSpin_Portrait", game, "WatchAd");
        Click(game, "freeSpin_Landscape", game, "WatchAd");

        // The slices hold the backend's wheel items (seed.json wheelItems) in number order, number 1 first.
        var wheel = Get<SpinWheel>(game, "wheel");
        Set(wheel, "slices", new WheelSlice[8]);
        Fill(wheel);
        foreach (WheelSlice slice in Get<WheelSlice[]>(wheel, "slices")) Add<Image>(slice.gameObject);
        var items = new List<PWheelItem>();
        int[] coins = { 5, 0, 10, 0, 2, 0, 20, 0 }, money = { 0, 500000, 0, 1000000, 0, 2000000, 0, 250000 };
        for (int i = 0; i < 8; i++) items.Add(new PWheelItem { id = "wh" + (i + 1), number = i + 1, pCoins = coins[i], pMoney = money[i] });
        Set(wheel, "items", items);
    }
}
