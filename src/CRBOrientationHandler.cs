/*
 * Moves the player name and portrait under either the landscape or the portrait name container
 * when the object starts, sizes the player section and portrait for that orientation (120 in
 * landscape, 180 in portrait), and hides the container that is not used.
 */
using UnityEngine;
using UnityEngine.UI;

public class CRBOrientationHandler : MonoBehaviour
{
	[SerializeField] private RectTransform portraitNameTr;
	[SerializeField] private RectTransform lanscapeNameTr;
	[SerializeField] private RectTransform nameTr;
	[SerializeField] private RectTransform playerPortraitTr;
	[SerializeField] private LayoutElement playerPortraitLayoutElement;
	[SerializeField] private LayoutElement playerSectionLayoutElement;

	void Start()
	{
		if(OrientationManager.IsLandscape())
		{
			playerSectionLayoutElement.preferredHeight = 120;
			playerPortraitLayoutElement.preferredWidth = 120;
			// SetParent with false keeps the local position and scale, so both elements take their
			// placement from the new container.
			nameTr.SetParent(lanscapeNameTr, false);
			playerPortraitTr.SetParent(lanscapeNameTr, false);
			// The portrait is moved to first sibling after both are reparented, so it comes before
			// the name in the container's order.
			playerPortraitTr.SetAsFirstSibling();
			portraitNameTr.gameObject.SetActive(false);
		}
		else
		{
			playerSectionLayoutElement.preferredHeight = 180;
			playerPortraitLayoutElement.preferredWidth = 180;
			nameTr.SetParent(portraitNameTr, false);
			playerPortraitTr.SetParent(portraitNameTr, false);
			playerPortraitTr.SetAsFirstSibling();
			lanscapeNameTr.gameObject.SetActive(false);
		}
	}
}
