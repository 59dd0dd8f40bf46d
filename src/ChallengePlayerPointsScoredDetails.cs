/*
 * After the base total is set, appends a localized hat-trick note carrying the sum of the
 * hat-trick points, but only when at least one hat-trick entry is present.
 */
using System.Collections.Generic;
using RenneVo.Tools;

public class ChallengePlayerPointsScoredDetails : ChallengePlayerPointsDetails
{
	protected override void SetPointsValue(List<PChallengePoints> categoryPoints)
	{
		base.SetPointsValue(categoryPoints);
		var hatTrick = categoryPoints.FindAll(temp => temp.category == (int)ChallengePointsCategory.HatTrick);
		if(hatTrick != null && hatTrick.Count > 0)
		{
			var points = 0;
			hatTrick.ForEach(temp => { points += temp.points; });
			pointsTxt.text += $" {LanguageManager.Format("hat_trick", points)}";
		}
	}
}
