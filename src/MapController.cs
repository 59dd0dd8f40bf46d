/*
 * Drives the club map scene: on each orientation change Initialise swaps the background and
 * locator set, fills buildings from prefabs or existing locator children, and sets their levels
 * from the club's perks. Building clicks, manual camera moves and perk upgrades share
 * currentBuilding, which decides which building stays opaque, what the map canvas shows and where
 * the camera zooms. Animations chain through completion callbacks, so canvas content changes only
 * after the old UI hides and building UI appears only after the zoom ends. Building and perk type
 * values are cast to int to index buildings, so locator and prefab order must follow those enums.
 */
using UnityEngine;
using System;

public class MapController : SceneController {
    [SerializeField]
    private Transform portraitPosParent;
    [SerializeField]
    private Transform[] locatorsPortrait;
    [SerializeField]
    private Transform landscapePosParent;
    [SerializeField]
    private Transform[] locatorsLandscape;
    [SerializeField]
    private GameObject[] buildingPrefabs;
    [SerializeField]
    private Sprite portraitMapImage;
    [SerializeField]
    private Sprite landscapeMapImage;
    [SerializeField]
    private GameObject buildingUpgradeGO;
    public MapCanvas mapCanvas;

    [SerializeField]
    public float animTime = 0.5f;
    public float hiddenBuildingAlpha = 0.25f;

    [SerializeField]
    private MapBuilding[] buildings;

    /// <summary>
    /// Selected building, or null when nothing is selected; set by BuildingClicked and
    /// ShowUpgradeAnimation, cleared by deselection, HideMapUI and manual camera moves.
    /// </summary>
    private MapBuilding currentBuilding;

    void Start() {
        User.UserRefreshed += UserRefreshed;
        PinchZoom.onZoomedOrMoved += CameraChangedManually;

        OrientationManager.onOrientationChange += Initialise;

        mapCanvas.onPerkUpgraded = ShowUpgradeAnimation;
        mapCanvas.onNavShortcutClicked = NavShortcutClicked;
    }

    public void Initialise(bool isLandscape) {
        Initialise(isLandscape, null);
    }

    /// <summary>
    /// Locator i gets prefab i when it is empty, otherwise its first child is reused, so returning
    /// to an orientation reuses the buildings made earlier.
    /// </summary>
    public void Initialise(bool isLandscape, PPerk upgradedPerk) {
        GetComponent<SpriteRenderer>().sprite = isLandscape ? landscapeMapImage : portraitMapImage;
        portraitPosParent.gameObject.SetActive(!isLandscape);
        landscapePosParent.gameObject.SetActive(isLandscape);

        Transform[] locators = isLandscape ? locatorsLandscape : locatorsPortrait;

        buildings = new MapBuilding[locators.Length];
        for (int i = 0; i < locators.Length; i++) {
            // Only new buildings subscribe to clicks; subscribing a reused one again would run
            // BuildingClicked twice per tap, selecting and then deselecting it.
            if (locators[i].childCount == 0) {
                buildings[i] = Instantiate(buildingPrefabs[i], locators[i], false).GetComponent<MapBuilding>();
                buildings[i].transform.localPosition = Vector3.zero;
                buildings[i].onBuildingClicked += BuildingClicked;
            } else {
                buildings[i] = locators[i].transform.GetChild(0).GetComponent<MapBuilding>();
                buildings[i].transform.localPosition = Vector3.zero;
            }
        }
        SetBuildings();

        if(Camera.main) {
            Camera.main.GetComponent<MapCamera>().SetCameraPosition();
        }
        if(upgradedPerk != null) {
            ShowUpgradeAnimation(upgradedPerk);
        }
    }

    /// <summary>
    /// Levels come from each club perk id; index 6 pairs with pPerk7 and indices 7 and 8 stay at
    /// level 1. Without a club nothing changes.
    /// </summary>
    private void SetBuildings() {
        if(user.club == null) {
            return;
        }
        buildings[0].SetLevel(GameManager.perksManager.GetCurrentPerkBuildingLevel(user.club.pPerk1.id));//Physio
        buildings[1].SetLevel(GameManager.perksManager.GetCurrentPerkBuildingLevel(user.club.pPerk2.id));//Scouting
        buildings[2].SetLevel(GameManager.perksManager.GetCurrentPerkBuildingLevel(user.club.pPerk3.id));//Training
        buildings[3].SetLevel(GameManager.perksManager.GetCurrentPerkBuildingLevel(user.club.pPerk4.id));
        buildings[4].SetLevel(GameManager.perksManager.GetCurrentPerkBuildingLevel(user.club.pPerk5.id));//Merchandise
        buildings[5].SetLevel(GameManager.perksManager.GetCurrentPerkBuildingLevel(user.club.pPerk6.id));//Clinic

        buildings[7].SetLevel(1);

        buildings[6].SetLevel(GameManager.perksManager.GetCurrentPerkBuildingLevel(user.club.pPerk7.id));

        buildings[8].SetLevel(1);
    }

    /// <summary>
    /// Handler for User.UserRefreshed: re-levels buildings, refreshes the open building's canvas
    /// with its current perk, then closes the loading overlay.
    /// </summary>
    private void UserRefreshed(PClub club) {
        SetBuildings();
        if (currentBuilding != null) {
            mapCanvas.SetCanvasBuilding(GetPerk(currentBuilding.type), currentBuilding.type);
        }
        GameManager.CloseLoading();
    }

    /// <summary>
    /// Works as a toggle: tapping the selected building again zooms out and re-enables pinch input
    /// once the UI hides. Tapping another building hides the old UI in a quarter of animTime (0.125
    /// s at 0.5), then sets the canvas, fades the others and zooms, showing the building UI only
    /// after the zoom.
    /// </summary>
    private void BuildingClicked(Building buildingType) {
        if(currentBuilding == buildings[(int)buildingType]) {
            currentBuilding = null;
            Camera.main.GetComponent<MapCamera>().ZoomOut(animTime, null);
            AnimateBuildingAlphas(true);
            mapCanvas.HideBuildingUI(animTime, () => { Camera.main.GetComponent<PinchZoomParent>().SetInteractable(true); });
        } else {
            currentBuilding = buildings[(int)buildingType];
            Vector2 pos = CalculateCameraZoomedPos((int)buildingType);

            // Pinch input stays locked while a building is selected; in this class only
            // deselection or HideMapUI unlock it.
            Camera.main.GetComponent<PinchZoomParent>().SetInteractable(false);
            AnimateBuildingAlphas(true);
            mapCanvas.HideBuildingUI(animTime / 4f, () => {
                mapCanvas.SetCanvasBuilding(GetPerk(buildingType), currentBuilding.type);
                AnimateBuildingAlphas(false);
                Camera.main.GetComponent<MapCamera>().ZoomTo(pos, animTime, () => {
                    mapCanvas.ShowBuildingUI(animTime, null);
                });
            });
        }
    }

    /// <summary>
    /// Pinch input returns when the zoom-out finishes, not when the UI hides.
    /// </summary>
    public void HideMapUI() {
        currentBuilding = null;
        Camera.main.GetComponent<MapCamera>().ZoomOut(animTime, () => {
            Camera.main.GetComponent<PinchZoomParent>().SetInteractable(true);
        });
        AnimateBuildingAlphas(true);
        mapCanvas.HideBuildingUI(animTime, null);
    }

    /// <summary>
    /// Runs on a user pan or zoom; a selected building is dropped and its UI hidden in 30% of
    /// animTime, 0.15 s at the default 0.5.
    /// </summary>
    private void CameraChangedManually() {
        if(currentBuilding != null) {
            currentBuilding = null;
            AnimateBuildingAlphas(true);
            mapCanvas.HideBuildingUI(animTime * 0.3f, null);
        }
    }

    /// <summary>
    /// With show true every building returns to full alpha; with false all but currentBuilding fade
    /// to hiddenBuildingAlpha. onComplete rides only on the selected building's fade, so with
    /// nothing selected it never runs.
    /// </summary>
    private void AnimateBuildingAlphas(bool show, Action onComplete = null) {
        foreach (MapBuilding building in buildings) {
            if (building != currentBuilding) {
                building.AnimateAlpha(show ? 1f : hiddenBuildingAlpha, animTime, null);
            }
            building.AnimateMapMarker(show);
        }
        if (currentBuilding) {
            currentBuilding.AnimateAlpha(1f, animTime, onComplete);
        }
    }

    /// <summary>
    /// Building types without a perk slot, such as Airport or Bank, return null.
    /// </summary>
    private PPerk GetPerk(Building buildingType) {
        switch (buildingType) {
            case Building.Physio:
                return GameManager.perksManager.GetCurrentPerk(user.club.pPerk1.id);
            case Building.Scouting:
                return GameManager.perksManager.GetCurrentPerk(user.club.pPerk2.id);
            case Building.Training:
                return GameManager.perksManager.GetCurrentPerk(user.club.pPerk3.id);
            case Building.Stadium:
                return GameManager.perksManager.GetCurrentPerk(user.club.pPerk4.id);
            case Building.Merchandise:
                return GameManager.perksManager.GetCurrentPerk(user.club.pPerk5.id);
            case Building.Clinic:
                return GameManager.perksManager.GetCurrentPerk(user.club.pPerk6.id);
            case Building.Finance:
                return GameManager.perksManager.GetCurrentPerk(user.club.pPerk7.id);
        }
        return null;
    }

    /// <summary>
    /// Loading is shown before the connection check; when offline, the fail_minigame error is shown
    /// instead of loading the scene.
    /// </summary>
    public void LoadMinigame() {
        GameManager.ShowLoading();
        if (NetworkCheck.HasConnection()) {
            NavigationManager.LoadScene(SolmebexScenes.MiniGame);
        } else {
            GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_minigame"), string.Empty);
        }
    }

    /// <summary>
    /// index matters only for Airport, where 0 opens FootballInfo and any other value the
    /// Leaderboard; other types ignore it, and types not listed do nothing.
    /// </summary>
    private void NavShortcutClicked(int index) {
        if (currentBuilding == null) {
            return;
        }
        switch(currentBuilding.type) {
            case Building.Training:
                NavigationManager.LoadScene(SolmebexScenes.TeamSelection);
                break;
            case Building.Stadium:
                GameManager.instance.LoadChallenges(true);
                break;
            case Building.Airport:
                if (index == 0) {
                    NavigationManager.LoadScene(SolmebexScenes.FootballInfo);
                } else {
                    NavigationManager.LoadScene(SolmebexScenes.Leaderboard);
                }
                break;
            case Building.Merchandise:
            case Building.Bank:
                NavigationManager.LoadScene(SolmebexScenes.Shop);
                break;
        }
    }

    /// <summary>
    /// Landscape aims 2 units right of the building, portrait at its map marker; the result is this
    /// object's position minus that point. For example, with the map at (0,0) and a landscape
    /// building at (3,1), the target is (5,1) and the result is (-5,-1).
    /// </summary>
    private Vector2 CalculateCameraZoomedPos(int buildingIndex) {
        Vector2 destPos = Vector2.zero;
        if (OrientationManager.IsLandscape()) {
            destPos = buildings[buildingIndex].transform.position + Vector3.right * 2f;
        } else {
            Transform trans = buildings[buildingIndex].mapMarker.transform;
            destPos = trans.position;
        }
        return (Vector2)transform.position - destPos;
    }

    /// <summary>
    /// Selects the building whose index equals the perk type, locks pinch input, and starts the
    /// upgrade sequence after the zoom ends.
    /// </summary>
    private void ShowUpgradeAnimation(PPerk upgradedPerk) {
        GameManager.AllowInput(false);

        int buildingIndex = (int)upgradedPerk.perkType;
        currentBuilding = buildings[buildingIndex];
        Vector2 pos = CalculateCameraZoomedPos(buildingIndex);

        Camera.main.GetComponent<PinchZoomParent>().SetInteractable(false);
        Camera.main.GetComponent<MapCamera>().ZoomTo(pos, animTime, () => {
            AnimatePerkUpgrade(upgradedPerk);
        });
    }

    /// <summary>
    /// Sequence: hide the canvas, fade the other buildings, spawn the upgrade animation at the
    /// origin, and when it finishes re-level the buildings and open the share dialog.
    /// </summary>
    private void AnimatePerkUpgrade(PPerk currentPerk) {
        mapCanvas.HideBuildingUI(animTime, () => {
            AnimateBuildingAlphas(false);
            BuildingUpgradeAnimation buildingUpgrade = Instantiate(buildingUpgradeGO, Vector3.zero, Quaternion.identity).GetComponent<BuildingUpgradeAnimation>();
            MapBuilding building = buildings[(int)currentPerk.perkType];

            buildingUpgrade.Setup(currentPerk, building, () => {
                SetBuildings();
                GameManager.ShowShare(RenneVo.Tools.LanguageManager.Get("congrats"), RenneVo.Tools.LanguageManager.Format("upgrade_perk_success", EnumsHelper.ToDescription(currentPerk.perkType), currentPerk.description), RenneVo.Tools.LanguageManager.Get("continue"), "share", obj => {
                    // Continue: if club setup is finished the building view is restored with a 0.1
                    // s camera snap back to the building, otherwise navigation goes home.
                    if (user.club.isSetupFinished) {
                        mapCanvas.SetCanvasBuilding(currentPerk, building.type);
                        Camera.main.GetComponent<MapCamera>().ZoomTo(CalculateCameraZoomedPos((int)currentBuilding.type), 0.1f, null);
                        mapCanvas.ShowBuildingUI(animTime, null);
                    } else {
                        NavigationManager.ToHome();
                    }
                }, () => {
                    // Share: the building view is restored only inside the share callback, after
                    // StartPerkShare reports back.
                    FacebookShare.instance.StartPerkShare(currentPerk, callback => {
                        mapCanvas.SetCanvasBuilding(currentPerk, building.type);
                        Camera.main.GetComponent<MapCamera>().ZoomTo(CalculateCameraZoomedPos((int)currentBuilding.type), 0.1f, null);
                        mapCanvas.ShowBuildingUI(animTime, null);
                    }, EnumsHelper.ToDescription(currentPerk.perkType), currentPerk.level, currentPerk.description);
                });
            });
        });
    }

    void OnDestroy() {
        User.UserRefreshed -= UserRefreshed;
        if (GameManager.exists) {
            OrientationManager.onOrientationChange -= Initialise;
            PinchZoom.onZoomedOrMoved -= CameraChangedManually;
        }
    }
}
