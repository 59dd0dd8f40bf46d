/*
 * Sums card points into the total text, picks a card icon, and passes the same list on to the
 * detail panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesBreakdownCards : MonoBehaviour
{
	public Text points;
	public Image icon;
	public Sprite red;
	public Sprite yellow;
	public Sprite yellow2;
	public Sprite yellowRed;
	public ChallengePlayerPointsDetails pointDetails;

	/// <summary>
	/// The icon starts as yellowRed, and each Yellow, YellowRed or Red entry overwrites it, so the
	/// last such entry wins. For example, Yellow followed by Red shows red.
	/// </summary>
	public void Set(List<PChallengePoints> cards, string pos, System.Action<ChallengePlayerPointsDetails> onClick)
	{
		var total = 0;
		icon.sprite = yellowRed;
		foreach(var card in cards)
		{
			total += card.points;
			switch((ChallengePointsCategory)card.category)
			{
				case ChallengePointsCategory.Yellow:
					icon.sprite = yellow;
					break;
				case ChallengePointsCategory.YellowRed:
					icon.sprite = yellowRed;
					break;
				case ChallengePointsCategory.Red:
					icon.sprite = red;
					break;
			}
		}

		points.text = total.ToString();
		pointDetails.Initialise(cards, pos, onClick);
	}
}
