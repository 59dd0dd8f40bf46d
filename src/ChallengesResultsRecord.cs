/*
 * Fills one row of the results list with a player's name, position, league, team, total points and
 * sold marker. When the row is clicked, it reports that player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesResultsRecord : MonoBehaviour
{
    [SerializeField] private Text playerName;
    [SerializeField] private Text team;
    [SerializeField] private Text points;
    [SerializeField] private Image position;
    [SerializeField] private Image league;
    [SerializeField] private PlayerUI playerUI;
    [SerializeField] private GameObject soldGo;

    private PPlayer player;

    public Action<PPlayer> onClick;

    public void SetPlayer(PPlayer player)
    {
        this.player = player;
        playerName.text = SolmebexUtilities.GetPlayerName(player.rlPlayer, true);
        position.sprite = IconResources.GetPositionSprite(player.rlPlayer.rlPosition);

        // A null or empty league id hides the league icon instead of looking up a sprite.
        if (string.IsNullOrEmpty(player.rlPlayer.rlLeague.id))
        {
            league.gameObject.SetActive(false);
        }
        else
        {
            league.gameObject.SetActive(true);
            league.sprite = GameManager.leaguesManager.GetLeagueSprite(player.rlPlayer.rlLeague.id);
        }

        playerUI.Initialise(player.rlPlayer);
        team.text = player.rlPlayer.rlTeam.nickname;
        points.text = player.totalPoints.ToString();

        soldGo.SetActive(player.isSold);
    }

    /// <summary>
    /// Plays the click sound even when no handler is attached. The player passed is the one from
    /// the latest SetPlayer.
    /// </summary>
    public void OnClick()
    {
        MasterSoundController.instance.PlayClick();
        if (onClick != null)
        {
            onClick(player);
        }
    }
}
