/*
 * Drives an about screen by filling localized version and like texts on start and routing button
 * handlers to URLs or GameManager pages. The like action first tries the Facebook app link, then
 * opens the web page if the app did not pause within a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AboutSceneController : SceneController
{
	[SerializeField]
	private Text facebookTxt;
	[SerializeField]
	private Text versionTxt;
	private const string PageId = "YOUR_FACEBOOK_PAGE_ID";
	/// <summary>
	/// Set by OnApplicationPause and read one second after the app link opens, to tell whether
	/// another app took focus.
	/// </summary>
	private bool leftApp = false;

	public void LikeOnFacebook ()
	{
		StartCoroutine(OpenFacebookPage ());
	}

	void Start ()
	{
		versionTxt.text = RenneVo.Tools.LanguageManager.Format("about_version", new object [] {Application.version});
		facebookTxt.text = RenneVo.Tools.LanguageManager.Get("like_fb");
	}

	IEnumerator OpenFacebookPage ()
	{
		// A pause before this attempt does not count.
		leftApp = false;
		SolmebexUtilities.OpenURL ("fb://page/" + PageId);

		// A pause caused by opening the app link must arrive within this second; otherwise the web
		// URL is opened instead.
		yield return new WaitForSeconds (1);

		if (leftApp)
			leftApp = false;
		else
			SolmebexUtilities.OpenURL ("https://www.facebook.com/" + PageId);
	}

	/// <summary>
	/// Any pause call marks the flag; the coroutine clears it before the attempt and after its
	/// check.
	/// </summary>
	void OnApplicationPause ()
	{
		leftApp = true;
	}

	public void OpenTermsAndConditions ()
	{
		GameManager.OpenTermsAndConditions ();
	}

	public void OpenPrivacyPolicy ()
	{
		GameManager.OpenPrivacyPolicy ();
	}

	public void OpenCredits ()
	{
		GameManager.OpenCredits ();
	}

	public void OpenMBPage ()
	{
		SolmebexUtilities.OpenURL ("http://www.studio.example");
	}

	public void OpenSolmebexPage ()
	{
		SolmebexUtilities.OpenURL ("http://www.publisher.example");
	}

	public void OpenEmail ()
	{
		SolmebexUtilities.OpenURL ("mailto:info@publisher.example");
	}
}
