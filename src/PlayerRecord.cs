/*
 * One row of the market list, showing league sprite, team nickname, player name, position, coin
 * price and dollar price. Once setup is finished, the dollar figure is the perks-adjusted cost,
 * and purchased players also get a "sell_for" line. UpdateRecord shows the purchased background
 * and sell icon, and turns on a fade over a name whenever its text is at least as wide as its
 * rect. The row keeps its RlPlayer so that SetPurchased can change isPurchased before a refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using RenneVo.Tools;

public class PlayerRecord : MonoBehaviour {
    [SerializeField]
    Image league;
    [SerializeField]
    Text team;
    [SerializeField]
    Text playerName;
    [SerializeField]
    Image position;
    [SerializeField]
    Text priceDollars;
    [SerializeField]
    Text priceCoins;
    [SerializeField]
    Image back;
    [SerializeField]
    GameObject sellIcon;
    [SerializeField]
    PlayerUI playerIcon;
    [SerializeField]
    Image teamNameFade;
    [SerializeField]
    Image playerNameFade;

    /// <summary>
    /// Assigned at the end of SetPlayer, so OnClick needs SetPlayer to have run first.
    /// </summary>
    Action<RlPlayer> onClick;

    RlPlayer rlPlayer;

    public void SetPlayer(RlPlayer rlPlayer, bool isSetupFinished, Action<RlPlayer> onClick) {
        this.rlPlayer = rlPlayer;

        var pName = SolmebexUtilities.GetPlayerName(rlPlayer, true);

        league.sprite = GameManager.leaguesManager.GetLeagueSprite(rlPlayer.rlLeague.id);

        team.text = rlPlayer.rlTeam.nickname;

        playerName.text = pName;
        position.sprite = IconResources.GetPositionSprite(rlPlayer.rlPosition);

        priceCoins.text = rlPlayer.coinsPrice.ToString();
        // GetPlayerCost is called with true for the shown price and with false for the sell line
        // below it; before setup finishes, the raw price is shown.
        priceDollars.text = SolmebexUtilities.MoneyToString(isSetupFinished ? GameManager.perksManager.GetPlayerCost(rlPlayer.price, true) : rlPlayer.price);

        if(rlPlayer.isPurchased && isSetupFinished) {
            // The Unity rich-text size tag draws the sell line smaller under the price.
            priceDollars.text += "\n<size=30>" + LanguageManager.Format("sell_for", SolmebexUtilities.MoneyToString(GameManager.perksManager.GetPlayerCost(rlPlayer.price, false))) + "</size>";
        }

        playerIcon.Initialise(rlPlayer);

        UpdateRecord();
        this.onClick = onClick;
    }

    public void UpdateRecord() {
        // sellIcon is optional: the UnityEngine.Object bool check skips it when it is not
        // assigned.
        if(sellIcon) {
            sellIcon.SetActive(rlPlayer.isPurchased);
        }
        back.gameObject.SetActive(rlPlayer.isPurchased);

        // The fade appears when the preferred width reaches the rect width. For example, a rect
        // 200 wide with a preferred width of 240 turns the fade on, and a preferred width of 150
        // turns it off.
        teamNameFade.gameObject.SetActive(team.rectTransform.rect.width <= LayoutUtility.GetPreferredWidth(team.rectTransform));
        playerNameFade.gameObject.SetActive(playerName.rectTransform.rect.width <= LayoutUtility.GetPreferredWidth(playerName.rectTransform));

        if(teamNameFade.gameObject.activeSelf || playerNameFade.gameObject.activeSelf) {
            Color fadeCol = Color.white;
            if(rlPlayer.isPurchased) {
                fadeCol = back.color;
            }

            // Keeps the team fade's alpha and changes only the RGB values: white for unpurchased
            // rows, the background colour for purchased ones. Both fades are recoloured even when
            // only one of them is shown.
            fadeCol.a = teamNameFade.color.a;

            teamNameFade.color = fadeCol;
            playerNameFade.color = fadeCol;
        }
    }

    public void OnClick() {
        MasterSoundController.instance.PlayClick();
        onClick.Invoke(rlPlayer);
    }

    public void SetPurchased(string rlId, bool purchased) {
        // Any other id is ignored, so callers can send the same update to every row.
        if(rlPlayer.id == rlId) {
            rlPlayer.isPurchased = purchased;
        }
    }
}
