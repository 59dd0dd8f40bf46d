using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class LeaderboardOrientationHandler : MonoBehaviour
{
	//	Objects to set active when landscape / portrait
	[SerializeField] private GameObject bottom = null;
	[SerializeField] private GameObject landscapeContainer = null;

	//	UI to relocate
	[SerializeField] private RectTransform facebookShare = null;
	[SerializeField] private RectTransform fbFilter = null;
	[SerializeField] private RectTransform seasonFilrter = null;

	//	UI to resize
	[SerializeField] private RectTransform scrollView = null;

	//	Initialise in the landscape stuff if the user puts the phone in landscape initially
	void Start ()
	{
		// The layout is checked only once, at start; turning the device later does not move the
		// filters.
		if (OrientationManager.IsLandscape ()) {
			bottom.SetActive (false);
			landscapeContainer.SetActive (true);

			fbFilter.SetParent (landscapeContainer.transform);
			seasonFilrter.SetParent (landscapeContainer.transform);
			facebookShare.SetParent (landscapeContainer.transform);

			// Leaves 80 units at the bottom of the scroll view for the moved filters.
			scrollView.offsetMin = Vector2.up * 80;
		}
	}
}
