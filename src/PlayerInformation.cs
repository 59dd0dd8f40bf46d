/*
 * Drives the player detail page. It shows either a market player (RlPlayer) or a team player
 * (PPlayer), sets the header, the captain markers and the action buttons, and passes the player to
 * the portrait, PlayerInfoMain and PlayerInfoStats. Statistics already held by the player are
 * shown at once; otherwise they are fetched from "rlplayers/{id}" behind a loading overlay. The
 * fetched player then replaces rlPlayer or is copied into the team player. The button handlers
 * play a click and raise onMakeCaptain, onSellPlayer or onBuyPlayer, and hiding through the
 * required NavigationPage deactivates the page.
 */
using UnityEngine;
using System;
using RenneVo.Tools;
using UnityEngine.UI;

[RequireComponent(typeof(NavigationPage))]
public class PlayerInformation : MonoBehaviour {

    [SerializeField]
    Image position;
    [SerializeField]
    GameObject captain;
    [SerializeField]
    GameObject captainTxt;
    [SerializeField]
    Text playerName;
    [SerializeField]
    Text makeCaptainTxt;
    [SerializeField]
    PlayerUI portrait;
    [SerializeField]
    Button makeCaptain, sellPlayer, buyPlayer;
    
    [SerializeField]
    PlayerInfoMain mainInfo;
    [SerializeField]
    PlayerInfoStats statsInfo;

    /// <summary>
    /// pPlayer is passed to captain and sell listeners; rlPlayer is passed to buy listeners.
    /// </summary>
    PPlayer pPlayer;
    RlPlayer rlPlayer;

    /// <summary>
    /// Only FullModification makes the make-captain and sell buttons visible for a team player; the
    /// market-player overload always sets NoModifcation.
    /// </summary>
    public TeamModificationLevel modLevel { get; private set; }

    public event Action<PPlayer> onMakeCaptain, onSellPlayer;
    public event Action<RlPlayer> onBuyPlayer;

    void Start() {
        GetComponent<NavigationPage>().onHide += Hide;
    }

    /// <summary>
    /// Showing also calls NavigationPage.Showing; hiding only deactivates the GameObject.
    /// </summary>
    public void Show(bool show) {
        gameObject.SetActive(show);

        if (show) {
            GetComponent<NavigationPage>().Showing();
        }
    }

    void Hide() {
        Show(false);
    }

    public void SetPlayer(RlPlayer player, bool isSetupFinished) {
        if (player == null) {
            return;
        }

        rlPlayer = player;
        // Selling a purchased market player sells this one, never a team player shown before.
        pPlayer = new PPlayer { rlPlayer = player };

        // A market player cannot be captained from here, so the captain markers and the
        // make-captain button are hidden, and whether buy or sell is shown depends only on
        // isPurchased.
        modLevel = TeamModificationLevel.NoModifcation;

        position.sprite = IconResources.GetPositionSprite(player.rlPosition);
        playerName.text = SolmebexUtilities.GetPlayerName(player, true).ToUpper();

        captain.SetActive(false);
        captainTxt.SetActive(false);
        makeCaptain.gameObject.SetActive(false);
        sellPlayer.gameObject.SetActive(player.isPurchased);
        buyPlayer.gameObject.SetActive(!player.isPurchased);

        portrait.Initialise(player);
        mainInfo.SetPlayer(player, isSetupFinished);

        // The fetched copy replaces rlPlayer, so a later BuyPlayer passes the version that carries
        // statistics. The callback runs only after a successful fetch and parse.
        SetStatistics(player, (temp) => {
            rlPlayer = temp;
        });
    }

    public void SetPlayer(PPlayer player, TeamModificationLevel modLevel, bool isSetupFinished) {
        if (player == null) {
            return;
        }

        this.modLevel = modLevel;

        pPlayer = player;

        captain.SetActive(player.isCaptain);
        captainTxt.SetActive(player.isCaptain);
        // The current captain's button stays visible but cannot be pressed, and its label reads
        // "your_captain".
        makeCaptain.interactable = !player.isCaptain;
        makeCaptainTxt.text = player.isCaptain ? LanguageManager.Get("your_captain", ModifierType.UpperCase) : LanguageManager.Get("make_captain", ModifierType.UpperCase);

        position.sprite = IconResources.GetPositionSprite(player.rlPlayer.rlPosition);
        playerName.text = SolmebexUtilities.GetPlayerName(player.rlPlayer, true).ToUpper();

        sellPlayer.gameObject.SetActive(player.rlPlayer.isPurchased);
        makeCaptain.gameObject.SetActive(modLevel == TeamModificationLevel.FullModification);

        // In the end, sell visibility depends only on modLevel being FullModification, and a team
        // player is never offered for purchase.
        sellPlayer.gameObject.SetActive(modLevel == TeamModificationLevel.FullModification);
        buyPlayer.gameObject.SetActive(false);

        portrait.Initialise(player.rlPlayer);
        mainInfo.SetPlayer(player.rlPlayer, isSetupFinished);
        
        SetStatistics(player.rlPlayer, (temp) => {
            // Calls CopyOver on the team player's existing rlPlayer instead of assigning temp to
            // it, so the PPlayer keeps the same rlPlayer object.
            pPlayer.rlPlayer.CopyOver(temp);
        });
    }

    /// <summary>
    /// Uses the same "no data" test as PlayerInfoStats. On an HTTP failure or an exception, the
    /// stats panel shows dashes and onReturn is not called. CloseLoading runs on every path of the
    /// callback, so the overlay opened before the request is always closed.
    /// </summary>
    void SetStatistics(RlPlayer player, Action<RlPlayer> onReturn) {
        // Get player stats
        if (player.statistics == null || player.statistics.matchesPlayed < 0) {
            GameManager.ShowLoading();
            HTTPCall.APIGet("rlplayers/" + player.id, "expand=rlPlayerStatistics", (success, headers, body) => {
                if (success) {
                    try {
                        // An exception thrown by parsing, by SetStats or by onReturn is caught
                        // here, so a failing callback also resets the panel to dashes.
                        var temp = JsonUtility.FromJson<RlPlayer>(body);
                        
                        statsInfo.SetStats(temp.statistics);

                        onReturn.Invoke(temp);
                    } catch (Exception e) {
                        Debug.LogError(e);
                        Debug.LogError("Unable to get player stats:\n" + body);

                        statsInfo.SetStats(null);
                    }
                } else {
                    Debug.LogError("Unable to get player stats:\n" + body);
                    statsInfo.SetStats(null);
                }

                GameManager.CloseLoading();
            });
        } else {
            statsInfo.SetStats(player.statistics);
        }
    }

    public void MakeCaptain() {
        MasterSoundController.instance.PlayClick();

        // The event fires only when a listener is attached; otherwise the button only plays its
        // click.
        if (onMakeCaptain != null) {
            onMakeCaptain(pPlayer);
        }
    }

    /// <summary>
    /// pPlayer is the team player, or for a market player a wrapper around it; captain is meant for
    /// team players.
    /// </summary>
    public void SellPlayer() {
        MasterSoundController.instance.PlayClick();

        if(onSellPlayer != null) {
            onSellPlayer(pPlayer);
        }
    }

    public void BuyPlayer() {
        MasterSoundController.instance.PlayClick();

        if (onBuyPlayer != null) {
            onBuyPlayer(rlPlayer);
        }
    }

    /// <summary>
    /// The handler is removed only while GameManager.exists is true.
    /// </summary>
    void OnDestroy() {
        if(GameManager.exists) {
            GetComponent<NavigationPage>().onHide -= Hide;
        }
    }
}
