/*
 * Profile screen for the signed-in user or for another club. Initialise fetches data for another
 * club, or for the user while challengesWonThisSeason is negative, behind the loading overlay.
 * That GET asks for performance data, and for the user also the profile. SetData then fills the
 * texts. Only for the user does it show email editing, orientation-specific button rows, the
 * account connect buttons and password reset. Email edits are validated and posted, and the
 * returned club replaces the user's club before the view is redrawn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using RenneVo.Tools;

public class ProfileController : SceneController {

	[SerializeField] private TMP_InputField email;
	[SerializeField] private Text nickname;
	[SerializeField] private Text clubName;
	[SerializeField] private Text level;

	[SerializeField] private Text roundTotal;
	[SerializeField] private Text seasonTotal;

	[SerializeField] private Text roundAvg;
	[SerializeField] private Text seasonAvg;

	[SerializeField] private Text roundHigh;
	[SerializeField] private Text seasonHigh;

	[SerializeField] private Text wins;
    [SerializeField] private Text draws;
    [SerializeField] private Text losses;

	[SerializeField] private Text editEmailBtn;
	[SerializeField] private ImageURL pic;

	[SerializeField] private GameObject emailGo;
	[SerializeField] private GameObject portraitBtns;
	[SerializeField] private GameObject landscapeBtns;
	[SerializeField] private GameObject landscapeFacebookBtn;
	[SerializeField] private GameObject portraitFacebookBtn;
	[SerializeField] private GameObject spacerBtnsP;
	[SerializeField] private GameObject resetBtnPortrait;
	[SerializeField] private GameObject resetBtnLandscape;

	private string clubId;

	static Action<string> np;

	/// <summary>
	/// Runs from SceneController.Awake, before Initialise can set clubId, and lays out the buttons
	/// as for a non-user.
	/// </summary>
	protected override void PostAwake()
	{
		if (string.IsNullOrEmpty(clubId)) {
			SetOrientation(false, string.Empty);
		}
	}

	void Start () {

	}

	public void Initialise(string clubId)
	{
		this.clubId = clubId;
		// Decided here by comparing ids; SetData decides it again by comparing against user.club
		// by reference.
		bool isUser = clubId == user.club.identityId;

		//get performance and profile
		if(!isUser || user.club.performance.challengesWonThisSeason < 0)
		{
			// Reached for every other club, and for the user while challengesWonThisSeason is
			// negative.
			GameManager.ShowLoading();

			PClub club = null;

			if (isUser) {
				club = user.club;
			} else {
				// Another club starts as a blank PClub holding only its id; the fetch fills in the
				// rest.
				club = new PClub();
				club.identityId = clubId;
			}

			GetPerformanceData(club, isUser, (currentClub, success) => {

				// The user's own profile is shown even if the fetch failed, using whatever
				// user.club already holds. For another club, a failure shows an error and goes
				// back once that error is dismissed.
				if (success || isUser)
				{
					SetData(currentClub);
					GameManager.CloseLoading();
				}
				else
				{
					GameManager.ShowError(LanguageManager.Get("failed_profile"), LanguageManager.Get("notif_failed_profile"),
					  (obj) =>
					  {
						  NavigationManager.Back();
					  }
					);
				}
			});
		}
		else
		{
			SetData(user.club);
		}
	}

	void SetOrientation(bool isUser, string email)
	{
		// Buttons come in portrait and landscape sets; for a non-user every one of them is hidden.
		bool landscape = OrientationManager.IsLandscape();

		portraitBtns.SetActive(isUser && !landscape);
		spacerBtnsP.SetActive(isUser && !landscape);
		landscapeBtns.SetActive(isUser && landscape);

		landscapeFacebookBtn.SetActive(isUser && !FacebookConnect.IsConnected() && landscape);
		portraitFacebookBtn.SetActive(isUser && !FacebookConnect.IsConnected() && !landscape);
		// The reset password buttons need an email and a user who is not signed in through
		// Facebook.
		resetBtnLandscape.SetActive(isUser && landscape && !user.IsUsingFacebook && !string.IsNullOrEmpty(email));
		resetBtnPortrait.SetActive(isUser && !landscape && !user.IsUsingFacebook && !string.IsNullOrEmpty(email));
	}

	void SetData(PClub club)
	{
		bool isUser = club == user.club;
		// The email row shows only for the user with a non-empty email. Its active state then
		// decides whether the field below is filled.
		emailGo.SetActive(isUser && !string.IsNullOrEmpty(club.email));

		SetOrientation(isUser, club.email);

		nickname.text = club.pManagerName;
		clubName.text = club.name;

		// activeSelf reflects the SetActive call just above.
		if(emailGo.activeSelf)
		{
			email.text = club.email;
			email.interactable = false;
		}

		pic.Initialise(club.pic, false);

		level.text = LanguageManager.Format("level_short", club.pManagerLevel);

		// Without performance data every stat shows a dash.
		if (club.performance != null)
        {
			roundTotal.text = club.performance.pRoundPoints.ToString();
			seasonTotal.text = club.performance.pSeasonPoints.ToString();

			roundAvg.text = club.performance.pRoundAverageScore.ToString();
			seasonAvg.text = club.performance.pSeasonAverageScore.ToString();

			roundHigh.text = club.performance.pRoundHighScore.ToString();
			seasonHigh.text = club.performance.pSeasonHighScore.ToString();

			wins.text = club.performance.challengesWonThisSeason.ToString();
			draws.text = club.performance.challengesDrawnThisSeason.ToString();
			losses.text = club.performance.challengesLostThisSeason.ToString();
		}
		else{
			roundTotal.text = "-";
			seasonTotal.text = "-";

			roundAvg.text = "-";
			seasonAvg.text = "-";

			roundHigh.text = "-";
			seasonHigh.text = "-";

			wins.text = "-";
			draws.text = "-";
			losses.text = "-";
		}

		// Resets the edit button label, which EditEmail reads as its mode.
		editEmailBtn.text = LanguageManager.Get("edit");
	}

	void OnDestroy()
	{
	}

	public void EditEmail()
	{
		// The label is the state. When it reads "edit", the field is locked, so the press unlocks
		// and focuses it and relabels the button "done". Any other label locks the field again.
		if(editEmailBtn.text == LanguageManager.Get("edit"))
		{
			email.interactable = true;
			editEmailBtn.text = LanguageManager.Get("done");
			email.ActivateInputField();
		}
		else{
			email.interactable = false;
			editEmailBtn.text = LanguageManager.Get("edit");
			email.DeactivateInputField();
		}
	}

	public void FinishedEditEmail(string content)
	{
		// An unchanged email does nothing; an invalid one shows an error without sending a
		// request.
		if(content != user.club.email)
		{
			if(SolmebexUtilities.IsValidEmail(content)){

				GameManager.ShowLoading();

				// The doubled braces are String.Format escapes, producing a single JSON object
				// with one email field.
				string json = String.Format("{{\"email\":\"{0}\"}}", content);

				// On success the field is locked again before parsing, whatever the parse result.
				HTTPCall.APIPost("pclubs/default", json, (success, headers, body) => {
					if (success)
					{
						email.interactable = false;

						try
						{
							PClub club = JsonUtility.FromJson<PClub>(body);
							if (club.IsValid)
							{
								// Replaces the user's club with the server's copy and redraws the
								// view from it.
								user.UpdateUserClub(club);
								SetData(user.club);
								GameManager.CloseLoading();
							}
							else{
								GameManager.ShowErrorException(LanguageManager.Get("failed_update_email"), null, body, "defaultErrorMessage", null, null, "NoIdentity");
							}
						}
						catch (Exception e)
						{
							GameManager.ShowErrorException(LanguageManager.Get("failed_update_email"), e, body);
						}
					}
					else
					{
						GameManager.ShowError(LanguageManager.Get("failed_update_email"), body);
					}
				});
			}
			else{
				GameManager.ShowError(LanguageManager.Get("failed_update_email"), LanguageManager.Get("notif_invalid_email"));
			}
		}
	}

	void GetPerformanceData(PClub currentClub, bool getProfile, Action<PClub, bool> onComplete)
	{
		// The query asks for performance, plus profile when getProfile is true, giving
		// "expand=performance,profile" for the user.
		HTTPCall.APIGet("pclubs/" + currentClub.identityId, "expand=performance" + (getProfile ? ",profile" : string.Empty), (success, headers, body) =>
		{
			if (success)
			{
				try
				{
					PClub updatedClub = JsonUtility.FromJson<PClub>(body);
					if (updatedClub.IsValid)
					{
						// The fetched club is merged into currentClub through CopyOver, and that
						// same object is passed to onComplete.
						currentClub.CopyOver(updatedClub);
						onComplete(currentClub, true);
					}
					else
					{
						Debug.LogError("Invalid Club Body Returned. NoIdentity\n" + body);
						// The invalid-body, parse-error and request-failure paths each call
						// onComplete with false, so the caller gets exactly one callback.
						onComplete(currentClub, false);
					}
				}
				catch (Exception e)
				{
	  				Debug.LogError(e);
					Debug.LogError("Unable to get User: " + currentClub.identityId + " Performance Data:\n" + body);
					onComplete(currentClub, false);
				}
			}
			else
			{
				Debug.LogError("Unable to get User: " + currentClub.identityId + " Performance Data:\n" + body);
				onComplete(currentClub, false);
			}
		});
	}

	public void LogOut()
	{
		MasterSoundController.instance.PlayClick();

		// Logout and the return to the landing page run only in the confirm callback of the
		// dialog.
		GameManager.ShowMessage(LanguageManager.Get("are_you_sure"), LanguageManager.Get("notif_logout"), LanguageManager.Get("logout"), LanguageManager.Get("cancel"), string.Empty,
			(obj) =>
			{
				login.Logout();
				NavigationManager.ToLandingPage();
			}
		);
	}

	public void ResetPassword()
	{
		// Does nothing without a signed-in club, since the reset link needs its identityId.
		if (user == null || user.club == null)
			return;
		
		MasterSoundController.instance.PlayClick();

		GameManager.ShowMessage(LanguageManager.Get("are_you_sure"), LanguageManager.Get("notif_reset_pass"), LanguageManager.Get("reset"), LanguageManager.Get("cancel"), string.Empty,
			(obj) =>
			{
				// Opens the reset page with the club's identityId as a query parameter.
				SolmebexUtilities.OpenURL("https://www.solmebex.com/resetpassword?identityId=" + user.club.identityId);
			}
		);
	}

	public void ConnectFacebook()
	{
		// A failed link to the server has already shown its error; any other failure shows one
		// here. Either way the loading overlay is closed.
		GameManager.ShowLoadingWithoutSafety();

		// On success the view is redrawn, so the connect buttons reflect the new link state.
		FacebookConnect.Connect(() => {
			SetData(user.club);
			GameManager.CloseLoading();
		},
		(failReason) => {
			if(failReason == "connection_fail")
				GameManager.CloseLoading();
			else
				GameManager.ShowErrorException(LanguageManager.Get("failed_fb_join"), null, failReason);
		});
	}
}
