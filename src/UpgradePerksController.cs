/*
 * Manages a sliding perk-upgrade tray created on demand from a portrait or landscape prefab in
 * Resources. It is rebuilt whenever the screen orientation no longer matches the instance. Show
 * toggles the tray, filling either the upgrade panel or the fully-upgraded panel first. Tray
 * position is a normalised value, 0 open and 1 closed, mapped to a horizontal offset of the tray
 * width plus 60. The backdrop's alpha and visibility follow the same value, and a new open or
 * close stops the animation already running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RenneVo.Tools;

public class UpgradePerksController : MonoBehaviour
{
    [SerializeField]
    private Text title;

    [SerializeField]
    private Text upgradeDetail;
    [SerializeField]
    private Text currentDetail;
    [SerializeField]
    private Text currentDetailFull;

    [SerializeField]
    private Text upgradeLvl;
    [SerializeField]
    private Text currentLvl;
    [SerializeField]
    private Text currentLvlFull;

    [SerializeField]
    private Text upgradeCost;

    [SerializeField]
    private Image upgradeImage;
    [SerializeField]
    private Image currentImage;
    [SerializeField]
    private Image backImg;
    [SerializeField]
    private Image currentImageFull;

    [SerializeField]
    private Button upgradeBtn;

    [SerializeField]
    private RectTransform tray;
    [SerializeField]
    private RectTransform sizeRect;

    /// <summary>
    /// Seconds taken to travel the full range from 0 to 1.
    /// </summary>
    [SerializeField]
    private float animationTime;

    [SerializeField]
    private GameObject upgradePanel;
    [SerializeField]
    private GameObject fullyUpgradedPanel;

    private static UpgradePerksController _instance;

    private PPerk currentPerk;
    private PPerk upgradePerk;

    private Coroutine coroutine;

    /// <summary>
    /// Set once the tray has been placed in its closed position; OpenTray waits a frame if it is
    /// still false.
    /// </summary>
    private bool started;
    private bool isLandscape;

    public static UpgradePerksController instance
    {
        get
        {
            // The instance is replaced when missing or when its orientation differs from the
            // current one. For example, one created in portrait is destroyed on the first access
            // after rotating to landscape, and UpgradePerksLandscape is loaded instead.
            if (_instance == null || (_instance.isLandscape && !OrientationManager.IsLandscape()) || (!_instance.isLandscape && OrientationManager.IsLandscape()))
            {
                if (_instance != null)
                {
                    Destroy(_instance.gameObject);
                }
                
                _instance = Instantiate((Resources.Load(OrientationManager.IsLandscape() ? "UpgradePerksLandscape" : "UpgradePerksPortrait") as GameObject)).GetComponent<UpgradePerksController>();
                _instance.isLandscape = OrientationManager.IsLandscape();
                // The new instance is created inactive, so Start runs only once Open activates it.
                _instance.gameObject.SetActive(false);
            }
            return _instance;
        }
    }

    void Start()
    {
        StartCoroutine(DoStartCoroutine());
    }

    IEnumerator DoStartCoroutine()
    {
        // Waits a single frame for layout to give the rect a width; if it is still zero, positions
        // use an offset of only 60.
        if (sizeRect.rect.size.x <= 0f)
            yield return null;

        // Starts fully closed with the backdrop hidden.
        SetPosition(1f);
        SetBackTransparency(1f);

        started = true;
    }

    private void SetPerks(PPerk currentPerk)
    {
        this.currentPerk = currentPerk;
        upgradePerk = GameManager.perksManager.GetUpgrade(currentPerk);

        bool fullyUpgraded = upgradePerk == null;
        
        title.text = fullyUpgraded ? currentPerk.name.ToUpper() : LanguageManager.Format("upgrade_perk", ModifierType.UpperCase, currentPerk.name.ToUpper());

        if (!fullyUpgraded)
        {
            currentDetail.text = currentPerk.description;
            currentLvl.text = currentPerk.level.ToString();
            currentImage.sprite = GameManager.perksManager.GetPerkImage(currentPerk, currentPerk.level);
            upgradeDetail.text = upgradePerk.description;
            upgradeLvl.text = upgradePerk.level.ToString();
            upgradeCost.text = upgradePerk.price.ToString();
            upgradeImage.sprite = GameManager.perksManager.GetPerkImage(upgradePerk, upgradePerk.level);
            fullyUpgradedPanel.SetActive(false);
            upgradePanel.SetActive(true);
            upgradeBtn.interactable = true;
        }
        else
        {
            currentDetailFull.text = currentPerk.description;
            currentLvlFull.text = currentPerk.level.ToString();
            currentImageFull.sprite = GameManager.perksManager.GetPerkImage(currentPerk, currentPerk.level);
            fullyUpgradedPanel.SetActive(true);
            upgradePanel.SetActive(false);
            // A maxed perk shows the fully-upgraded panel and disables the upgrade button.
            upgradeBtn.interactable = false;
        }
    }

    public void Show(Perks currentPerkType)
    {
        // The backdrop is active whenever the tray is open or moving, because it is hidden only at
        // position 1. That lets Show toggle the tray closed.
        if (backImg.gameObject.activeSelf)
        {
            Close();
        }
        else
        {
            SetPerks(GameManager.perksManager.GetCurrentPerk(currentPerkType));
            Open();
        }
    }

    public void Upgrade()
    {
        // Same check as on the map panel: a price equal to the balance still proceeds to
        // confirmation.
        if (upgradePerk.price > GameManager.instance.user.club.pCoinsBalance)
        {
            GameManager.ShowMessage(LanguageManager.Get("no_coins"), LanguageManager.Get("notif_no_coins"), LanguageManager.Get("buy_coins"), LanguageManager.Get("return"), string.Empty,
                   (obj) =>
                   {
                       NavigationManager.LoadScene(SolmebexScenes.Shop, NavigationState.Default, false);
                   });
        }
        else
        {
            GameManager.ShowMessage(LanguageManager.Format("upgrade_perk", currentPerk.name),
                LanguageManager.Format("notif_upgrade_perk", currentPerk.name, upgradePerk.level, upgradePerk.price), LanguageManager.Get("yes"), LanguageManager.Get("no"), string.Empty,
                (obj) =>
                {
                    GameManager.ShowLoading();
                    GameManager.perksManager.UpgradePerk(currentPerk, (perk) =>
                    {
                       // The upgraded perk is handed to GameManager.PerkUpgraded.
                       GameManager.instance.PerkUpgraded(perk);
                    });
                });
        }
    }

    public void Close()
    {
        // Stopping the running animation lets closing start from the current position, so
        // reversing midway is smooth.
        if (coroutine != null)
            StopCoroutine(coroutine);

        coroutine = StartCoroutine(CloseTray());
    }

    private void Open()
    {
        if (coroutine != null)
            StopCoroutine(coroutine);

        // Activated before StartCoroutine, which Unity does not allow on an inactive GameObject.
        gameObject.SetActive(true);
        coroutine = StartCoroutine(OpenTray());
    }

    IEnumerator OpenTray()
    {
        if (!started)
            yield return null;

        float val = GetNormalisedPosition();

        while (val > 0f)
        {
            // With animationTime 0.5 at 60 frames per second, each step is about 0.033, so the
            // full slide takes about 30 frames.
            val -= Time.deltaTime / animationTime;

            SetPosition(Mathf.Clamp01(val));
            SetBackTransparency(Mathf.Clamp01(val));

            yield return null;
        }

        // The last loop step can pass 0, so the end state is set exactly.
        SetPosition(0f);
        SetBackTransparency(0f);
    }

    IEnumerator CloseTray()
    {
        float val = GetNormalisedPosition();

        while (val < 1f)
        {
            val += Time.deltaTime / animationTime;

            SetPosition(Mathf.Clamp01(val));
            SetBackTransparency(Mathf.Clamp01(val));

            yield return null;
        }

        SetPosition(1f);
        SetBackTransparency(1f);
    }

    private float GetNormalisedPosition()
    {
        // Position divided by the negative of the width plus 60. With a width of 300 the divisor
        // is -360, so x = -180 gives 0.5 and x = 0 gives 0 (open).
        return tray.anchoredPosition.x / (-sizeRect.rect.size.x - 60f);
    }

    private void SetPosition(float val)
    {
        // Inverse of GetNormalisedPosition, with the clamp keeping x between -(width + 60) and 0.
        Vector2 pos = Vector2.right * val * (-sizeRect.rect.size.x - 60f);
        pos.x = Mathf.Clamp(pos.x, -sizeRect.rect.size.x - 60f, 0f);
        tray.anchoredPosition = pos;
    }

    private void SetBackTransparency(float val)
    {
        // Open (0) gives a fully opaque backdrop and closed (1) a transparent one; the backdrop is
        // deactivated only at 1.
        backImg.canvasRenderer.SetAlpha(1.0f - val);
        backImg.gameObject.SetActive(val < 1f);
    }
}
