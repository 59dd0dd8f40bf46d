/*
 * Shows the summed points for a configured set of categories on a button row, and expands or
 * collapses detail rows placed directly below it as siblings when clicked. Initialise filters the
 * points, sets the total and builds the rows, then always ends in the closed state. Detail rows
 * are created on demand and reused on later calls, and rows beyond the current count are hidden.
 * The onClick callback runs only when opening, and it runs before the rows are shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengePlayerPointsDetails : MonoBehaviour
{
	[SerializeField] private RectTransform arrowTr;
	[SerializeField] protected Text pointsTxt;
	[SerializeField] private float textOffset;
	[SerializeField] private GameObject detailItemGO;
	[SerializeField] private GameObject showIfPoints;
	[SerializeField] private List<ChallengePointsCategory> categories;
	private List<PChallengePoints> categoryPoints;
	private List<GameObject> detailItems = new List<GameObject>();
	private int currentMaxIndex;
	private bool opened = false;
	private System.Action<ChallengePlayerPointsDetails> onClick;

	private Button btn { get { return GetComponent<Button>(); } }

	public void Initialise(List<PChallengePoints> pChallengePoints, string pos, System.Action<ChallengePlayerPointsDetails> onClick)
	{
		this.onClick = onClick;

		// Keeps only points whose category is in categories. With a single category the comparison
		// is direct instead of a list search.
		if(categories.Count == 1)
		{
			categoryPoints = pChallengePoints.FindAll(temp => temp.category == (int)categories[0]);
		}
		else
		{
			categoryPoints = pChallengePoints.FindAll(temp => categories.FindIndex(temp2 => temp.category == (int)temp2) >= 0);
		}

		SetPointsValue(categoryPoints);
		SetDetails(categoryPoints);

		gameObject.SetActive(true);
		Close();
	}

	protected virtual void SetDetails(List<PChallengePoints> categoryPoints)
	{
		// With no points the button is disabled and its graphic is hidden, so an empty panel
		// cannot be opened.
		btn.interactable = categoryPoints != null && categoryPoints.Count > 0;
		btn.targetGraphic.gameObject.SetActive(btn.interactable);

		int index = 0;
		if(categoryPoints != null)
		{
			for(; index < categoryPoints.Count; index++)
			{
				// New rows are created only when the pool is shorter than the list. For example, 3
				// points with 2 existing rows reuse rows 0 and 1 and create row 2, which is placed
				// right after row 1, or right after this row if it is the first.
				if(index >= detailItems.Count)
				{
					var detail = Instantiate(detailItemGO, transform.parent);
					if(index == 0)
					{
						detail.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
					}
					else
					{
						detail.transform.SetSiblingIndex(detailItems[index - 1].transform.GetSiblingIndex() + 1);
					}

					detailItems.Add(detail);
				}
				else
				{
					detailItems[index].SetActive(true);
				}

				detailItems[index].GetComponent<ChallengePlayerPointDetailItem>().Initialise(categoryPoints[index], textOffset);
			}
		}
		// Records how many rows are live. Show stops at this count, so opening never reveals
		// pooled rows left over from a longer earlier list.
		currentMaxIndex = index;
		for(; index < detailItems.Count; index++)
		{
			detailItems[index].SetActive(false);
		}
	}

	protected virtual void SetPointsValue(List<PChallengePoints> categoryPoints)
	{
		if(categoryPoints != null && categoryPoints.Count > 0)
		{
			var points = 0;
			categoryPoints.ForEach(temp => { points += temp.points;  });
			if(showIfPoints)
			{
				// The optional object follows the sum, not the count. Points of +2 and -2 sum to
				// 0, which hides it even though the text still reads "0".
				showIfPoints.SetActive(points != 0);
			}
			pointsTxt.text = points.ToString();
		}
		else
		{
			pointsTxt.text = "0";
			if(showIfPoints)
			{
				showIfPoints.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns at the first category that has a position rule. Categories without a rule are
	/// skipped, and true is returned if none of them has one.
	/// </summary>
	private bool ShowField(string pos, params ChallengePointsCategory[] categories)
	{
		foreach(var category in categories)
		{
			switch(category)
			{
				case ChallengePointsCategory.Clean_G:
				case ChallengePointsCategory.Clean_D:
				case ChallengePointsCategory.GoalCon_G:
				case ChallengePointsCategory.GoalCon_D:
					return pos == "D" || pos == "G";
				case ChallengePointsCategory.Assist:
					return pos == "M";
				case ChallengePointsCategory.StopShot_G:
					return pos == "G";
				case ChallengePointsCategory.OwnGoal:
					return pos == "D";
			}
		}
		return true;
	}

	public void Clicked()
	{
		if(!opened)
		{
			onClick(this);
			Open();
		}
		else
		{
			Close();
		}
	}

	/// <summary>
	/// The closed arrow is rotated to 180 degrees and the open arrow to 90. The opened flag decides
	/// which of the two Clicked calls.
	/// </summary>
	public void Close()
	{
		arrowTr.localRotation = Quaternion.Euler(0, 0, 180);
		Show(false);
		opened = false;
	}

	public void Open()
	{
		arrowTr.localRotation = Quaternion.Euler(0, 0, 90);
		Show(true);
		opened = true;
	}

	void Show(bool show)
	{
		if(detailItems != null)
		{
			for(int i = 0; i < currentMaxIndex && i < detailItems.Count; i++)
			{
				detailItems[i].SetActive(show);
			}
		}
	}
}
