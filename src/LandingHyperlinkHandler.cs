/*
 * Opens the terms or privacy page when a click lands on a TextMeshPro link with the ID "tc" or
 * "pp" in the tcpp text. The hit test uses the current mouse position and the main camera instead
 * of the event data, and any other link ID is only logged.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using TMPro;

public class LandingHyperlinkHandler : MonoBehaviour, IPointerClickHandler{

	[SerializeField]
	private TMP_Text tcpp;

	public void OnPointerClick(PointerEventData eventData){

		int linkIndex = TMP_TextUtilities.FindIntersectingLink(tcpp, Input.mousePosition, Camera.main);
		if (linkIndex != -1) {//  If no link was clicked, linkIndex will be -1.
			TMP_LinkInfo linkInfo = tcpp.textInfo.linkInfo[linkIndex];
			string id = linkInfo.GetLinkID();
			switch (id) {
			case "tc":
				GameManager.OpenTermsAndConditions ();
				break;
			case "pp":
				GameManager.OpenPrivacyPolicy ();
				break;
			}

			Debug.Log("Clicked Link Index " + linkIndex + " : " + id);
		}
	}
}
