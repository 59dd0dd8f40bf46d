/*
 * Drives the building detail UI, which exists in two copies, one for the portrait layout and one
 * for landscape. SetCanvasBuilding fills both perk panels with the building's perk, or with a
 * coming-soon image when there is none, and sets both layouts' two shortcut buttons according to
 * the building type. ShowBuildingUI shows the panel for the current orientation and hides the
 * other one; HideBuildingUI hides whichever panel is active. Perk upgrades from either panel and
 * shortcut clicks are passed out through onPerkUpgraded and onNavShortcutClicked.
 */
using UnityEngine;
using ExtensionMethods;
using RenneVo.Tools;

public class MapCanvas : MonoBehaviour {
    #region Public Methods

    public void SetCanvasBuilding (PPerk perk, Building buildingType) {
        // Both layouts always get the same content, so a panel for either orientation can be shown
        // without refilling it.
        if (perk != null) {
            perksPortrait.SetPerks(perk);
            perksLandscape.SetPerks(perk);
        } else {
            perksPortrait.SetComingSoon(buildingType, GameManager.perksManager.GetComingSoonImage(buildingType));
            perksLandscape.SetComingSoon(buildingType, GameManager.perksManager.GetComingSoonImage(buildingType));
        }

        // Each case sets all four buttons. Only Airport gets a second shortcut, and any building
        // type not listed hides all of them.
        switch (buildingType) {
            case Building.Training:
                landscapeNavBtn1.Show(LanguageManager.Get("team", ModifierType.UpperCase), teamSelectIcon);
                portraitNavBtn1.Show(LanguageManager.Get("team", ModifierType.UpperCase), teamSelectIcon);

                landscapeNavBtn2.Hide();
                portraitNavBtn2.Hide();
                break;

            case Building.Stadium:
                landscapeNavBtn1.Show(LanguageManager.Get("play", ModifierType.UpperCase), challengesIcon);
                portraitNavBtn1.Show(LanguageManager.Get("play", ModifierType.UpperCase), challengesIcon);

                landscapeNavBtn2.Hide();
                portraitNavBtn2.Hide();
                break;

            case Building.Airport:
                landscapeNavBtn1.Show(LanguageManager.Get("football_info", ModifierType.UpperCase), statsIcon);
                portraitNavBtn1.Show(LanguageManager.Get("football_info", ModifierType.UpperCase), statsIcon);

                landscapeNavBtn2.Show(LanguageManager.Get("leaderboard", ModifierType.UpperCase), leaderboardIcon);
                portraitNavBtn2.Show(LanguageManager.Get("leaderboard", ModifierType.UpperCase), leaderboardIcon);
                break;

            case Building.Merchandise:
                landscapeNavBtn1.Show(LanguageManager.Get("shop", ModifierType.UpperCase), shopIcon);
                portraitNavBtn1.Show(LanguageManager.Get("shop", ModifierType.UpperCase), shopIcon);

                landscapeNavBtn2.Hide();
                portraitNavBtn2.Hide();
                break;

            default:
                landscapeNavBtn1.Hide();
                portraitNavBtn1.Hide();

                landscapeNavBtn2.Hide();
                portraitNavBtn2.Hide();
                break;
        }
    }

    public void ShowBuildingUI (float time, System.Action onComplete) {
        
        if (OrientationManager.IsLandscape()) {
            // Only the panel being shown receives onComplete; the other one is hidden with a null
            // callback, and only if its content is active.
            perksLandscape.Show(time, onComplete);

            if (perksPortrait.content.activeInHierarchy) {
                perksPortrait.Hide(time, null);
            }
        } else {
            perksPortrait.Show(time, onComplete);

            if (perksLandscape.content.activeInHierarchy) {
                perksLandscape.Hide(time, null);
            }
        }

    }

    public void HideBuildingUI (float time, System.Action onComplete) {
        // Portrait is checked first, so if both panels were active only the portrait one is
        // hidden. When neither is active, onComplete is invoked directly.
        if (perksPortrait.content.activeInHierarchy) {
            perksPortrait.Hide(time, onComplete);
        } else if (perksLandscape.content.activeInHierarchy) {
            perksLandscape.Hide(time, onComplete);
        } else if (onComplete != null) {
            onComplete();
        }
    }

    #endregion

    #region Event Handling

    public System.Action<PPerk> onPerkUpgraded;
    public System.Action<int> onNavShortcutClicked;

    private void PerkUpgraded (PPerk currentPerk) {
        if (onPerkUpgraded != null) {
            onPerkUpgraded(currentPerk);
        }
    }



    public void PerkNavItemClicked(int index) {
        if (onNavShortcutClicked != null) {
            // The index is forwarded unchanged; nothing happens when no listener is set.
            onNavShortcutClicked(index);
        }
    }

    #endregion

    #region Serialized Unity Inspector Fields

    [SerializeField]
    private MapPerksUI perksPortrait;
    [SerializeField]
    private MapPerksUI perksLandscape;

    [SerializeField]
    private MapNavShortcut portraitNavBtn1;

    [SerializeField]
    private MapNavShortcut portraitNavBtn2;

    [SerializeField]
    private MapNavShortcut landscapeNavBtn1;

    [SerializeField]
    private MapNavShortcut landscapeNavBtn2;


    [Space, SerializeField]
    private Sprite leaderboardIcon;
    [SerializeField]
    private Sprite challengesIcon;
    [SerializeField]
    private Sprite teamSelectIcon;
    [SerializeField]
    private Sprite statsIcon;
    [SerializeField]
    private Sprite shopIcon;
    #endregion

    #region Unity Methods

    private void Start () {
        // Both panels start inactive. Both report upgrades to the same handler, so listeners see
        // an upgrade the same way whichever layout it came from.
        perksLandscape.gameObject.SetActive(false);
        perksPortrait.gameObject.SetActive(false);

        perksLandscape.onPerkUpgraded = PerkUpgraded;
        perksPortrait.onPerkUpgraded = PerkUpgraded;
    }

    #endregion
}
