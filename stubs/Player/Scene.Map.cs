// Stand-in for the Unity player's Map scene (see SceneList.cs).
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneList
{
    /// <summary>A blank sprite of the given size in pixels (100 pixels a unit).</summary>
    static Sprite Art(string name, float width, float height)
    {
        Sprite sprite = Sprite.Create(new Texture2D((int)width, (int)height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static void Map()
    {
        var cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        var mapCam = Add<MapCamera>(cam.gameObject);
        Make<UnityEngine.EventSystems.EventSystem>("EventSystem");

        var map = Make<MapController>("Map");
        var back = Add<SpriteRenderer>(map.gameObject);
        Add<Navigation_Map>(map.gameObject);
        Add<MapSoundController>(map.gameObject);
        Set(map, "portraitMapImage", Art("map-portrait", 2000, 3000));
        Set(map, "landscapeMapImage", Art("map-landscape", 3000, 2000));
        Set(map, "locatorsPortrait", new Transform[9]);
        Set(map, "locatorsLandscape", new Transform[9]);
        var prefabs = new GameObject[9];
        for (int i = 0; i < 9; i++) prefabs[i] = EngineLoop.Asset(() => BuildingPrefab((Building)i));
        Set(map, "buildingPrefabs", prefabs);
        Set(map, "buildingUpgradeGO", EngineLoop.Asset(UpgradeAnimationPrefab));

        var canvas = Make<Canvas>("MapCanvas");
        map.mapCanvas = Fill(Add<MapCanvas>(canvas.gameObject));
        Fill(map);
        for (int i = 0; i < 9; i++)
        {
            // Three rows of three, the landscape rows wider than they are tall.
            Get<Transform[]>(map, "locatorsPortrait")[i].SetParent(Get<Transform>(map, "portraitPosParent"), false);
            Get<Transform[]>(map, "locatorsPortrait")[i].localPosition = new Vector3(i % 3 * 3 - 3, 4 - i / 3 * 4);
            Get<Transform[]>(map, "locatorsLandscape")[i].SetParent(Get<Transform>(map, "landscapePosParent"), false);
            Get<Transform[]>(map, "locatorsLandscape")[i].localPosition = new Vector3(i % 3 * 5 - 5, 3 - i / 3 * 3);
        }

        Set(mapCam, "mapBack", back);
        Set(mapCam, "uiCanvas", canvas);
        Fill(mapCam);
        Get<RectBounds>(mapCam, "portraitBounds").bounds = new Rect(0, 0, 10, 14);
        Get<RectBounds>(mapCam, "landscapeBounds").bounds = new Rect(0, 0, 16, 10);
        Add<PinchZoom>(cam.gameObject).map = map.transform;

        Make<InputHandler>("InputHandler", canvas.gameObject);
        MapPerksPanel(map, "perksPortrait", "portraitNavBtn1", "portraitNavBtn2");
        MapPerksPanel(map, "perksLandscape", "landscapeNavBtn1", "landscapeNavBtn2");
    }

    /// <summary>A building panel: its content first, the shortcuts on it, Show/Hide clips calling back.</summary>
    static void MapPerksPanel(MapController map, string field, params string[] shortcuts)
    {
        var panel = Get<MapPerksUI>(map.mapCanvas, field);
        var content = Obj("content", panel.gameObject);
        content.transform.SetAsFirstSibling();
        Under(content, panel, "title", "upgradeContainer", "fullyUpgradedContainer", "comingSoonContainer", "footer");
        Under(GO(panel, "upgradeContainer"), panel, "currentLvl", "currentDetail", "currentImage", "upgradeLvl", "upgradeDetail", "upgradeImage", "upgradeCost");
        Under(GO(panel, "fullyUpgradedContainer"), panel, "fullyUpgradedDetail", "fullyUpgradedImage");
        Under(GO(panel, "comingSoonContainer"), panel, "comingSoonTitle", "comingSoonImage");
        Under(GO(panel, "footer"), panel, "upgradeBtn", "upgradeBtnText");
        Click(panel, "upgradeBtn", panel, "Upgrade");
        On(panel.onBackClicked, map, "HideMapUI");
        var anim = Add<Animator>(panel.gameObject);
        anim.AddClipEvents("Show", 0.25f, "AnimOpened");
        anim.AddClipEvents("Hide", 0.25f, "AnimClosed");
        for (int i = 0; i < shortcuts.Length; i++)
        {
            Under(content, map.mapCanvas, shortcuts[i]);
            Add<Button>(GO(map.mapCanvas, shortcuts[i])).onClick.AddPersistentListener(map.mapCanvas, "PerkNavItemClicked", i.ToString());
        }
    }

    /// <summary>A building: its sprite per level, a collider for taps, and its marker.</summary>
    static GameObject BuildingPrefab(Building type)
    {
        var building = Make<MapBuilding>(type.ToString());
        building.type = type;
        building.spriteRenderer = Add<SpriteRenderer>(building.gameObject);
        Add<BoxCollider2D>(building.gameObject);
        building.visuals = new Sprite[6];
        for (int level = 1; level <= 6; level++) building.visuals[level - 1] = Art(type + "-" + level, 200, 200);
        var marker = Make<MapMarker>("MapMarker", building.gameObject);
        Add<Animator>(marker.gameObject);
        Add<BoxCollider2D>(marker.gameObject);
        marker.yPositions = new Vector2[6];
        for (int level = 1; level <= 6; level++) marker.yPositions[level - 1] = new Vector2(0, 1 + level * 0.2f);
        return building.gameObject;
    }

    static GameObject UpgradeAnimationPrefab()
    {
        var upgrade = Make<BuildingUpgradeAnimation>("BuildingUpgrade");
        Add<Animator>(upgrade.gameObject).AddClipEvents("", 1f, "AnimationFinished");
        return upgrade.gameObject;
    }
}
