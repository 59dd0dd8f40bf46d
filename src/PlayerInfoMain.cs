/*
 * Fills the main player info panel from an RlPlayer: birth date, nationality, shirt number, league
 * sprite and name, team nickname, and the market and selling prices as TextMeshPro strings with
 * inline sprites. On Start, in landscape orientation, every transform in shiftInLandscape is moved
 * under landscapeContainer; otherwise that container is hidden. SetPlayer can be called again for
 * each player shown, and each call with a non-null player overwrites every field.
 */
using UnityEngine;
using UnityEngine.UI;
using RenneVo.Tools;
using TMPro;
using System;

public class PlayerInfoMain : MonoBehaviour {

    [SerializeField]
    Image leagueImage;
    [SerializeField]
    Text dob, nationality, shirtNum;
    [SerializeField]
    Text leagueName, teamName;
    [SerializeField]
    TMP_Text marketPrice, sellingPrice;

    [SerializeField]
    RectTransform landscapeContainer;
    [SerializeField]
    RectTransform[] shiftInLandscape;

    // ##############################################################
    // Private functions
    // ##############################################################

    void Start () {
        if (OrientationManager.IsLandscape()) {
            landscapeContainer.gameObject.SetActive(true);
            foreach(RectTransform trans in shiftInLandscape) {
                // Passing false for worldPositionStays keeps each element's local anchors and
                // offsets, so it lays out relative to the landscape container instead of keeping
                // its old screen position.
                trans.SetParent(landscapeContainer, false);
            }
        } else {
            landscapeContainer.gameObject.SetActive(false);
        }
    }

    // ##############################################################
    // Public functions
    // ##############################################################

    public void SetPlayer(RlPlayer player, bool isSetupFinished) {
        // A null player returns at once and leaves the previous player's values on screen.
        if (player == null) {
            return;
        }
        DateTime dobTime = new DateTime();
        // A date that does not parse shows a dash, not the previous player's date.
        if (DateTime.TryParse(player.DOB, out dobTime)) {
            dob.text = dobTime.ToString("dd MMM yyyy").ToUpper();
        } else {
            dob.text = "-";
        }
        nationality.text = player.nationality.ToUpper();
        shirtNum.text = player.shirtNumber.ToString();
        leagueImage.sprite = GameManager.leaguesManager.GetLeagueSprite(player.rlLeague.id);
        leagueName.text = player.rlLeague.name;
        teamName.text = player.rlTeam.nickname.ToUpper();

        // Sprite 1 is drawn before the money amount and sprite 0 before the coin count; the coin
        // part is appended only when coinsPrice is above zero.
        marketPrice.text = "<sprite=1> " + SolmebexUtilities.MoneyToString(player.price, true, false);
        if (player.coinsPrice > 0) {
            marketPrice.text += " <sprite=0> " + player.coinsPrice;
        }

        // The selling figure comes from the perks manager applied to player.price.
        sellingPrice.text = "<sprite=1> " + SolmebexUtilities.MoneyToString(GameManager.perksManager.GetPlayerSellingCost(player.price), true, false);
        // Coins are added to the selling line only while setup is not finished; for example,
        // coinsPrice 3 appends " <sprite=0> 3" during setup and nothing afterwards.
        if (player.coinsPrice > 0 && !isSetupFinished) {
            sellingPrice.text += " <sprite=0> " + player.coinsPrice;
        }
    }
}
