/*
 * Fills one detail row with a point's description, indents it through its layout padding, and
 * renames it by category.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengePlayerPointDetailItem : MonoBehaviour
{
	[SerializeField] private Text detail;

	public void Initialise(PChallengePoints point, float offset)
	{
		detail.text = $"{point.description}\n";
		GetComponent<VerticalLayoutGroup>().padding.left = (int)offset;
		name = $"Detail_{(ChallengePointsCategory)point.category}";
	}
}
