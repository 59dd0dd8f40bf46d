/*
 * Keeps one landing panel on screen at a time: a Show method fades its panel in and fades out the
 * other four. ShowClubName does the same only when the club has no name yet; otherwise it loads
 * the map scene. Each Hide method fades out only when the panel's GameObject is active, and Awake
 * deactivates all five panels so they start hidden. The class also tracks register mode on the
 * manual login panel through two animator triggers. It also stores terms acceptance in a file and
 * copies it onto the current user.
 */
using UnityEngine;
using UnityEngine.UI;

public class LandingPagePanels : MonoBehaviour
{
	/// <summary>
	/// Read by LandingPageController.RegisterClicked to choose between switching to register mode
	/// and submitting.
	/// </summary>
	public bool showingRegister { get; private set; }

	//	Objet references
	[SerializeField] private Animator manualLoginAnim = null;

	//	Fade in panels
	[SerializeField] private CanvasGroupFadeAnim primaryLogin = null;
	[SerializeField] private CanvasGroupFadeAnim manualLogin = null;
	[SerializeField] private CanvasGroupFadeAnim termsAndCond = null;
	[SerializeField] private CanvasGroupFadeAnim clubName = null;
	[SerializeField] private CanvasGroupFadeAnim nickName = null;

	private void Awake ()
	{
		primaryLogin.gameObject.SetActive (false);
		manualLogin.gameObject.SetActive (false);
		termsAndCond.gameObject.SetActive (false);
		clubName.gameObject.SetActive (false);
		nickName.gameObject.SetActive (false);
	}

	private void Start()
	{
		showingRegister = false;
	}

	public void ShowPrimaryLogin ()
	{
		primaryLogin.FadeIn ();

		HideManualLogin ();
		HideTerms ();
		HideClubName ();
		HideNickName ();
	}

	public void HidePrimaryLogin ()
	{
		// The activeSelf check skips panels that are not showing, so FadeOut is only started on a
		// visible panel.
		if (primaryLogin.gameObject.activeSelf) {
			primaryLogin.FadeOut ();
		}
	}

	public void ShowManualLogin ()
	{
		manualLogin.FadeIn ();

		HidePrimaryLogin ();
		HideTerms ();
		HideClubName ();
		HideNickName ();
	}

	public void HideManualLogin ()
	{
		if (manualLogin.gameObject.activeSelf) {
			manualLogin.FadeOut ();
		}
	}

	public void ShowTerms ()
	{
		termsAndCond.FadeIn ();

		HidePrimaryLogin ();
		HideManualLogin ();
		HideClubName ();
		HideNickName ();
	}

	public void HideTerms ()
	{
		if (termsAndCond.gameObject.activeSelf) {
			termsAndCond.FadeOut ();
		}
	}

	/// <summary>
	/// The in-memory user is updated only when one exists and its flag differs; the value is
	/// written to terms.pmb in either case.
	/// </summary>
	public static void SaveTermsStatus (bool acceptedTerms)
	{
		User user = null;

		if (GameManager.instance.user != null) {
			user = GameManager.instance.user;
		}

		if (user != null && acceptedTerms != user.acceptedTerms) {
			user.acceptedTerms = acceptedTerms;
		}

		Serializer<bool> serializer = new Serializer<bool>("YOUR_SERIALIZER_KEY");
		serializer.SaveSerialized (Application.persistentDataPath + "/terms.pmb", acceptedTerms, true);
	}

	/// <summary>
	/// The stored value overwrites the user's flag whenever a user exists, so the file decides the
	/// result.
	/// </summary>
	public static bool GetTermsStatus ()
	{
		Serializer<bool> serializer = new Serializer<bool> ("YOUR_SERIALIZER_KEY");
		bool acceptedTerms = serializer.LoadSerialized (Application.persistentDataPath + "/terms.pmb", true);

		User user = null;
		if (GameManager.instance.user != null) {
			user = GameManager.instance.user;
		}

		if (user != null) {
			user.acceptedTerms = acceptedTerms;
		}

		return acceptedTerms;
	}

	public void ShowClubName ()
	{
		// Reaching the club name step records the terms as accepted.
		SaveTermsStatus (true);

		// Unlike the terms helpers, this reads user.club without a null check, so a user must
		// exist when it is called.
		User user = GameManager.instance.user;

		if (string.IsNullOrEmpty (user.club.name)) {
			clubName.FadeIn ();

			HidePrimaryLogin ();
			HideManualLogin ();
			HideTerms ();
			HideNickName ();
		} else {
			GameManager.ShowLoadingNewScene ();
			NavigationManager.LoadScene (SolmebexScenes.Map);
		}
	}

	public void HideClubName ()
	{
		if (clubName.gameObject.activeSelf) {
			clubName.FadeOut ();
		}
	}

	public void ShowNickName ()
	{
		nickName.FadeIn ();

		HidePrimaryLogin ();
		HideManualLogin ();
		HideTerms ();
		HideClubName ();
	}

	public void HideNickName () 
	{
		if (nickName.gameObject.activeSelf) {
			nickName.FadeOut ();
		}
	}

	public void ShowRegistering ()
	{
		showingRegister = true;
		// Resetting the opposite trigger first stops a pending hide from firing after show has
		// been requested; HideRegistering mirrors this.
		manualLoginAnim.ResetTrigger ("hide_register");
		manualLoginAnim.SetTrigger ("show_register");
	}

	public void HideRegistering ()
	{
		showingRegister = false;
		manualLoginAnim.ResetTrigger ("show_register");
		manualLoginAnim.SetTrigger ("hide_register");
	}
}
