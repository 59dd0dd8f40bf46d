/*
 * Drives a map panel for one perk in three layouts: current and next level side by side, a
 * fully-upgraded view, or a coming-soon view for some buildings. Upgrade checks the club's coin
 * balance, then asks for confirmation before calling the perks manager with onPerkUpgraded as its
 * completion callback. Show and Hide only set Animator triggers and store callbacks, which run
 * when AnimOpened or AnimClosed are called. A click that hits no map building invokes
 * onBackClicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RenneVo;
using RenneVo.Tools;

public class MapPerksUI : MonoBehaviour
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text comingSoonTitle;

    [SerializeField]
    private Text upgradeBtnText;

    [SerializeField]
    private Text upgradeDetail;
    [SerializeField]
    private Text currentDetail;
    [SerializeField]
    private Text fullyUpgradedDetail;

    [SerializeField]
    private Text upgradeLvl;
    [SerializeField]
    private Text currentLvl;

    [SerializeField]
    private Text upgradeCost;

    [SerializeField]
    private Image upgradeImage;
    [SerializeField]
    private Image currentImage;
    [SerializeField]
    private Image fullyUpgradedImage;
    [SerializeField]
    private Image comingSoonImage;

    [SerializeField]
    private Button upgradeBtn;

    [SerializeField]
    private GameObject upgradeContainer;
    [SerializeField]
    private GameObject fullyUpgradedContainer;
    [SerializeField]
    private GameObject comingSoonContainer;
    [SerializeField]
    private GameObject footer;
    
    public UnityEngine.Events.UnityEvent onBackClicked;

    /// <summary>
    /// currentPerk is the level the club holds, and upgradePerk is the next level, which is null
    /// once the perk is maxed. Upgrade reads upgradePerk's price, so SetPerks must first have been
    /// given a perk that still has an upgrade.
    /// </summary>
    private PPerk currentPerk;
    private PPerk upgradePerk;

    /// <summary>
    /// Looked up on every access rather than cached.
    /// </summary>
    private Animator animator { get { return GetComponent<Animator>(); } }
    public GameObject content { get { return transform.GetChild(0).gameObject; } }

    private Coroutine coroutine;
    /// <summary>
    /// Each Show or Hide replaces the stored callback, so a second Hide before the first completes
    /// drops the earlier callback.
    /// </summary>
    private System.Action onAnimClosed;
    private System.Action onAnimOpened;
    public Action<PPerk> onPerkUpgraded;

    void Start()
    {
        InputHandler.onClick += OnClick;
    }

    void OnDestroy()
    {
        if (GameManager.exists)
        {
            InputHandler.onClick -= OnClick;
        }
    }

    public void SetPerks(PPerk currentPerk)
    {
        // A null perk leaves the panel as it was.
        if (currentPerk == null)
        {
            return;
        }

        this.currentPerk = currentPerk;
        upgradePerk = GameManager.perksManager.GetUpgrade(currentPerk);

        // A null upgrade picks the fully-upgraded layout. The coming-soon view is hidden in both
        // layouts, so SetPerks undoes an earlier SetComingSoon.
        bool fullyUpgraded = upgradePerk == null;

        upgradeContainer.SetActive(!fullyUpgraded);
        footer.SetActive(!fullyUpgraded);
        fullyUpgradedContainer.SetActive(fullyUpgraded);
        comingSoonContainer.SetActive(false);

        if (fullyUpgraded)
        {
            fullyUpgradedDetail.text = currentPerk.description;
            fullyUpgradedImage.sprite = GameManager.perksManager.GetPerkImage(currentPerk, currentPerk.level);
            title.text = currentPerk.name.ToUpper();
        }
        else
        {
            upgradeBtnText.text = LanguageManager.Format("upgrade_perk", currentPerk.name.ToUpper());
            currentDetail.text = currentPerk.description;
            currentLvl.text = currentPerk.level.ToString();
            currentImage.sprite = GameManager.perksManager.GetPerkImage(currentPerk, currentPerk.level);
            upgradeDetail.text = upgradePerk.description;
            upgradeLvl.text = upgradePerk.level.ToString();
            upgradeImage.sprite = GameManager.perksManager.GetPerkImage(upgradePerk, upgradePerk.level);
            upgradeCost.text = upgradePerk.price.ToString();
            upgradeBtn.interactable = true;
        }
    }

    public void SetComingSoon(Building buildtingType, Sprite sprite)
    {
        // Only Bank and Airport set a title, so any other building keeps whatever title text was
        // last set.
        switch(buildtingType)
        {
            case (Building.Bank):
                comingSoonTitle.text = LanguageManager.Get("bank_coming");
                break;
            case (Building.Airport):
                comingSoonTitle.text = LanguageManager.Get("airport_coming");
                break;
        }

        comingSoonImage.sprite = sprite;
        upgradeContainer.SetActive(false);
        footer.SetActive(false);
        fullyUpgradedContainer.SetActive(false);
        comingSoonContainer.SetActive(true);
    }

    public void Upgrade()
    {
        // Only a strictly larger price blocks the upgrade. With a price of 500 and a balance of
        // 300, the no-coins message offers the shop; with a balance of exactly 500, the
        // confirmation is shown.
        if (upgradePerk.price > GameManager.instance.user.club.pCoinsBalance)
        {
            GameManager.ShowMessage(LanguageManager.Get("no_coins_2"), LanguageManager.Get("no_coins_spin"), LanguageManager.Get("buy_coins"), LanguageManager.Get("return"), string.Empty,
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
                    // The loading overlay opened here is left for onPerkUpgraded or the perks
                    // manager to handle.
                    GameManager.perksManager.UpgradePerk(currentPerk, onPerkUpgraded);
                });
        }
    }

    public void Hide(float time, System.Action onComplete)
    {
        onAnimClosed = onComplete;
        // Animator triggers stay set until consumed, so clearing a pending Show stops it firing
        // right after Hide.
        animator.ResetTrigger("Show");
        animator.SetTrigger("Hide");
    }


    public void Show(float time, System.Action onComplete)
    {
        onAnimOpened = onComplete;
        // The object is activated first because an inactive Animator does not process triggers.
        base.gameObject.SetActive(true);
        animator.ResetTrigger("Hide");
        animator.SetTrigger("Show");

    }

    /// <summary>
    /// Both alpha helpers expect a CanvasGroup on this GameObject.
    /// </summary>
    private void SetAlpha(float val)
    {
        GetComponent<CanvasGroup>().alpha = val;
    }

    private float GetAlpha()
    {
        return GetComponent<CanvasGroup>().alpha;
    }

    public void AnimClosed()
    {
        // The callback is not cleared, so calling this again runs it again.
        if (onAnimClosed != null)
        {
            onAnimClosed();
        }
    }

    public void AnimOpened()
    {
        if (onAnimOpened != null)
        {
            onAnimOpened();
        }
    }

    private void OnClick(BaseEventData eventData)
    {
        // Releasing a pinch-zoom drag is not treated as a click, so panning the map does not close
        // the panel.
        if (Camera.main.GetComponent<PinchZoom>() && Camera.main.GetComponent<PinchZoom>().IsDragging())
        {
            return;
        }
        
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // Only colliders on the MapBuilding layer count, within a distance of 20. Hitting none
        // means the click landed on empty map, which acts as a back action.
        var rayhit = Physics2D.Raycast(ray.origin, ray.direction * 10f, 20f, LayerMask.GetMask("MapBuilding"));

        if (rayhit.collider == null)
        {
            if (onBackClicked != null)
            {
                onBackClicked.Invoke();
            }
        }
    }
}
