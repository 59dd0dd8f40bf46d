/*
 * Fills a per-player results breakdown page. The header and team highlight come from the
 * challenge; then come the player's name, sold marker, points and portrait; last comes a footer
 * whose size decides how the body and footer rectangles share the page. The title part and the
 * player part each have their own try block, so a failure in the title still lets the player part
 * run, and errors are only logged. IndexChange shifts the stored index and reports the new value
 * to a listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesResultsBreakdown : MonoBehaviour
{
	public ChallengesResultsHeader header;
	public Text playerName;
	public PlayerUI portrait;
	public ChallengesResultsPlayerPoints playerPoints;
	public ChallengesResultsFooter footer;
	public Action<int> onPlayerIndexChanged;
	[SerializeField] private GameObject teamPointerLeft;
	[SerializeField] private GameObject teamPointerRight;
	[SerializeField] private CanvasGroup leftTeam;
	[SerializeField] private CanvasGroup rightTeam;
	[SerializeField] private RectTransform bodyTr;
	[SerializeField] private RectTransform footerTr;
	private int index;
	[SerializeField] private Color isSoldTint = Color.gray;

	public NavigationPage navPage { get { return GetComponent<NavigationPage>(); } }

	public void Setup(string currentClubId, PChallenge challenge, PWinnings winnings, PPlayer player, int index, bool isUser, bool currentChallenge)
	{
		SetTitle(currentClubId, challenge, winnings, currentChallenge);
		// The footer is requested only for a finished challenge that is viewed as the user's own
		// team.
		SetPlayer(currentClubId, challenge, winnings, player, index, !currentChallenge && isUser);
	}

	void SetTitle(string currentClubId, PChallenge challenge, PWinnings winnings, bool currentChallenge)
	{
		try
		{
			header.Initialise(challenge, winnings, currentChallenge);
			// The side the current club plays on gets its pointer and full opacity, and the other
			// side is dimmed to half.
			if(challenge.IsChallenger(currentClubId))
			{
				teamPointerLeft.SetActive(true);
				teamPointerRight.SetActive(false);
				leftTeam.alpha = 1;
				rightTeam.alpha = 0.5f;
			}
			else
			{
				teamPointerLeft.SetActive(false);
				teamPointerRight.SetActive(true);
				leftTeam.alpha = 0.5f;
				rightTeam.alpha = 1;
			}
		}
		catch(Exception e)
		{
			Debug.LogError($"White Walker Error in Player Breakdown Title\n{e}");
		}
	}

	void SetPlayer(string currentClubId, PChallenge challenge, PWinnings winnings, PPlayer player, int index, bool showFooter)
	{
		try
		{
			this.index = index;
			// Stores the index in navigation data, which the scene state reads back to reopen the
			// same player.
			NavigationManager.SetData("resultsplayerindex_int", index);
			playerName.text = SolmebexUtilities.GetPlayerName(player.rlPlayer, true);
			if(player.isSold)
				playerName.text += $"\n<size=35>{RenneVo.Tools.LanguageManager.Get("sold")}</size>";
			playerPoints.SetPoints(player);
			portrait.Initialise(player.rlPlayer);
			portrait.SetBaseColor(player.isSold ? isSoldTint : Color.white);

			// The footer size sets the split: Full gives the footer the bottom 20% and the body
			// the rest, Half uses 10%, and None lets the body reach the bottom with the footer
			// rectangle left untouched.
			switch(footer.SetValues(currentClubId, challenge, winnings, showFooter))
			{
				case WinningsFooter.Full:
					bodyTr.anchorMin = new Vector2(0, 0.2f);
					bodyTr.offsetMin = Vector2.zero;
					footerTr.anchorMin = Vector2.zero;
					footerTr.anchorMax = new Vector2(1, 0.2f);
					RectTransformHelper.SetAnchor(footerTr, null, 0, 0, 0, 0, 0, 0);
					break;
				case WinningsFooter.Half:
					bodyTr.anchorMin = new Vector2(0, 0.1f);
					bodyTr.offsetMin = Vector2.zero;
					footerTr.anchorMin = Vector2.zero;
					footerTr.anchorMax = new Vector2(1, 0.1f);
					RectTransformHelper.SetAnchor(footerTr, null, 0, 0, 0, 0, 0, 0);
					break;
				case WinningsFooter.None:
					bodyTr.anchorMin = Vector2.zero;
					bodyTr.offsetMin = Vector2.zero;
					break;
			}
		}
		catch(Exception e)
		{
			Debug.LogError($"White Walker Error in Player Breakdown Details\n{e}");
		}
	}

	public void Show(bool show)
	{
		if(show)
			navPage.Showing();

		gameObject.SetActive(show);
	}

	public void IndexChange(int change)
	{
		// The index is not clamped, so the listener receives the raw sum; for example, 0 with a
		// change of -1 gives -1.
		index += change;
		if(onPlayerIndexChanged != null)
			onPlayerIndexChanged(index);
	}
}
