/*
 * One slot in the team layout. It shows the occupying player's name, price, position icon, captain
 * badge and sold state, or a locked, buy or empty label. It turns touches into click callbacks or
 * swap requests. TeamView assigns position, the callbacks and modLevel, then calls UpdateInfo.
 * Only OnBeginDrag sets dragging, so OnDrag and OnEndDrag act only after it.
 */
using System;
using RenneVo.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerPlaceholder : MonoBehaviour
{
    private TeamView teamView;
    /// <summary>
    /// Set only through CanModifyPlayers; the drag gate, click routing and empty-slot label read
    /// it, so set it before UpdateInfo.
    /// </summary>
    private TeamModificationLevel modLevel;
    private bool dragging;
    private TeamPositionMarker targetPosition;

    public RectTransform myTr
    {
        get
        {
            return (RectTransform) transform;
        }
    }

    [HideInInspector]
    public TeamPositionMarker position;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI playerDollarPrice;
    public TextMeshProUGUI playerCoinPrice;
    public Image pPosition;
    [HideInInspector]
    public PPlayer pPlayer;
    public PlayerUI portrait;
    public GameObject padlock;

    public GameObject dollarPrice;
    public GameObject coinPrice;
    public GameObject soldTag;
    public GameObject doubleSidedPrice;
    public GameObject singleSidedPrice;
    public Image captain;

    [HideInInspector]
    public bool locked;

    [SerializeField]
    private Color isSoldTint = Color.gray;

    public Action<int, TeamPosition, bool> onClickEmpty;
    public Action<PPlayer> onClickPlayer;

    // Use this for initialization
    void Start ()
    {
        teamView = FindObjectOfType<TeamView>();   
    }

    public void OnBeginDrag()
    {
        // Only a filled, unlocked slot may be dragged while modification is allowed, and the touch
        // must start inside this slot's rectangle.
        if (pPlayer != null && !string.IsNullOrEmpty(pPlayer.id) && !locked && modLevel != TeamModificationLevel.NoModifcation)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(myTr, Input.GetTouch(0).position, Camera.main))
            {
                dragging = true;
                // Moving last among siblings and overriding canvas sorting at order 10 draws the
                // dragged slot above the others; OnEndDrag turns the override off.
                transform.SetAsLastSibling();
                MasterSoundController.instance.PlayClick();
                GetComponent<Canvas>().overrideSorting = true;
                GetComponent<Canvas>().sortingOrder = 10;
            }
        }
    }

    public void OnDrag()
    {
        if (dragging)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint((Vector3)Input.GetTouch(0).position);
            pos.z = 0f;
            transform.position = pos;
            targetPosition = teamView.GetClosestPosition(pos);
            // If the nearest slot is another one but the pointer is not inside its rectangle, the
            // target falls back to this slot, so dragging over a gap selects no neighbour.
            if (targetPosition != null && targetPosition != position && !RectTransformUtility.RectangleContainsScreenPoint(targetPosition.myTr, Input.mousePosition, Camera.main))
            {
                targetPosition = position;
            }
            // A locked occupant cannot receive a drop, so the highlight stays on this slot
            // instead.
            teamView.HighlightPosition(targetPosition.currentPlayer.locked ? position : targetPosition);
        }
    }

    public void OnEndDrag()
    {
        if (locked)
        {
            return;
        }
        if (dragging)
        {
            dragging = false;
            teamView.HighlightPosition(null);
            // Zeroing the anchored position snaps the slot back into its marker; any change of
            // occupant comes later through TeamView.
            myTr.anchoredPosition = Vector3.zero;
            if (targetPosition != position && targetPosition)
            {
                teamView.SwapPlayersCheck(this, targetPosition.currentPlayer);
            }
            targetPosition = null;
            MasterSoundController.instance.PlayClick();
            GetComponent<Canvas>().overrideSorting = false;
        }
    }

    public void OnClick()
    {
        // A click ending a drag is ignored. Locked reports onClickEmpty with true, an empty slot
        // under FullModification reports it with false, and anything else calls onClickPlayer,
        // possibly with a null player.
        if (!dragging)
        {
            MasterSoundController.instance.PlayClick();
            if (locked)
            {
                if (onClickEmpty != null)
                {
                    onClickEmpty(position.positionID, position.position, true);
                }
            }
            else if((pPlayer == null || string.IsNullOrEmpty(pPlayer.id)) && modLevel == TeamModificationLevel.FullModification)
            {
                if (onClickEmpty != null)
                {
                    onClickEmpty(position.positionID, position.position, false);
                }
            }
            else
            {
                if (onClickPlayer != null)
                {
                    onClickPlayer(pPlayer);
                }
            }
        }
    }

    public void Highlight(bool b)
    {
        // Red is multiplied by the base colour in PlayerUI.SetTint, so a grey sold slot turns dark
        // red and white restores the base.
        if (b)
        {
            portrait.SetTint(Color.red);
        }
        else
        {
            portrait.SetTint(Color.white);
        }
    }

    public void UpdateInfo(PPlayer player, bool locked)
    {
        try
        {
            // locked is stored before either branch, so click and drag checks see it even if a
            // later step throws.
            padlock.SetActive(locked);
            this.locked = locked;
            if (player == null)
            {
                pPlayer = null;
                // Label precedence: locked, then buy when full modification is allowed, otherwise
                // empty.
                playerName.text = locked ? LanguageManager.Get("locked", ModifierType.UpperCase) : modLevel == TeamModificationLevel.FullModification ? LanguageManager.Get("buy", ModifierType.UpperCase) : LanguageManager.Get("empty", ModifierType.UpperCase);
                playerDollarPrice.text = string.Empty;
                pPosition.gameObject.SetActive(false);
                captain.gameObject.SetActive(false);
                soldTag.SetActive(false);
                dollarPrice.SetActive(true);
                coinPrice.SetActive(false);
                doubleSidedPrice.SetActive(false);
                singleSidedPrice.SetActive(true);
                portrait.Initialise();
                portrait.SetBaseColor(Color.white);
            }
            else
            {
                pPlayer = player;
                playerName.text = SolmebexUtilities.GetPlayerName(pPlayer.rlPlayer, false);
                // Shows the selling cost the perks manager derives from the player's price, not
                // the raw price.
                playerDollarPrice.text = GameManager.perksManager.GetPlayerSellingCost(pPlayer.rlPlayer.price).MoneyToString(true, true);
                // Three price layouts: sold shows only the sold tag, a positive coin price shows
                // dollar and coin side by side, otherwise only the dollar price.
                if (player.isSold)
                {
                    dollarPrice.SetActive(false);
                    coinPrice.SetActive(false);
                    soldTag.SetActive(true);
                }
                else
                {
                    if (player.rlPlayer.coinsPrice > 0)
                    {
                        soldTag.SetActive(false);                        
                        dollarPrice.SetActive(true);                        
                        coinPrice.SetActive(true);
                        playerCoinPrice.text = player.rlPlayer.coinsPrice.MoneyToString(true, true);
                        doubleSidedPrice.SetActive(true);
                        singleSidedPrice.SetActive(false);
                    }
                    else
                    {
                        soldTag.SetActive(false);
                        dollarPrice.SetActive(true);
                        coinPrice.SetActive(false);
                        doubleSidedPrice.SetActive(false);
                        singleSidedPrice.SetActive(true);
                    }
                }                
                pPosition.gameObject.SetActive(true);                
                pPosition.sprite = IconResources.GetPositionSprite(pPlayer.rlPlayer.rlPosition);
                // Sold players get isSoldTint on the position icon, captain badge and portrait;
                // others get white.
                pPosition.color = player.isSold ? isSoldTint : Color.white;
                captain.gameObject.SetActive(pPlayer.isCaptain);
                captain.color = player.isSold ? isSoldTint : Color.white;
                portrait.Initialise(pPlayer.rlPlayer);
                portrait.SetBaseColor(player.isSold ? isSoldTint : Color.white);
            }
        }
        catch (NullReferenceException err)
        {
            // A null reference stops the update part-way; the slot keeps what was already set and
            // the error is logged with the player id when there is one.
            if(player == null)
            {
                Debug.LogError("Null Reference on setting pPlayer\n" + err);
            }
            else
            {
                Debug.LogError("Null Reference on setting pPlayer:\nPlayer - " + player.id + "\n" + err);
            }
        }
    }

    public void CanModifyPlayers(TeamModificationLevel modLevel)
    {
        this.modLevel = modLevel;
    }

    public void SetPosition(Transform parent)
    {
        myTr.SetParent(parent, false);
        myTr.SetAnchor(RectTransformHelper.AnchorPresets.StretchAll);        
    }
}
