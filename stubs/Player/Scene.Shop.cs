// Stand-in for the Unity player's Shop scene (see SceneList.cs).
using UnityEngine;

public static partial class SceneList
{
    /// <summary>The rows come from shopItemGO, whose clones take ShopItem as the asset holds it.</summary>
    static void Shop()
    {
        Common();
        var shop = Fill(Make<ShopSceneController>("Shop"));
        Add<Navigation_StartShow>(shop.gameObject);
        Add<Purchaser>(shop.gameObject);
    }
}
