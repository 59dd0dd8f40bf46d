/*
 * In landscape, sets description and details side by side with the width split at 45%, then
 * applies margins through RectTransformHelper. Portrait keeps the layout as authored.
 */
using UnityEngine;

public class ProfileOrientationHandler : MonoBehaviour
{

	[SerializeField] RectTransform description;
	[SerializeField] RectTransform details;

	// Use this for initialization
	void Start()
	{
		if(OrientationManager.IsLandscape()){
			description.anchorMin = new Vector2(0, 0);
			description.anchorMax = new Vector2(.45f, 1);

			details.anchorMin = new Vector2(.45f, 0);
			details.anchorMax = new Vector2(1, 1);

			RectTransformHelper.SetAnchor(description, null, 0, 0, 40, 20, -10, -20);
			RectTransformHelper.SetAnchor(details, null, 0, 0, 10, 20, -40, -20);
		}
	}
}
