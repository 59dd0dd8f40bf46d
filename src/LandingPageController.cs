/*
 * Drives the landing scene: email login, Facebook login and registration, then the club name and
 * nickname steps that end in a new club and the team selection scene. Start hides the main UI and
 * disables both Next buttons, which the input fields' regex validators later enable. The
 * panel-showing methods wait in a coroutine until an animation event sets logoShowPanels, then
 * activate mainUI and ask LandingPagePanels to fade the right panel in. Network actions show a
 * loading screen and check connectivity through NetworkCheck. The outcome then goes to
 * AuthManager, LandingFieldsErrors or a GameManager dialog.
 */
using System.Collections;
using System.Collections.Generic;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LandingPageController : SceneController
{
	//	Panel animation properties
	public bool logoAnimationFinished { get; private set; }
	/// <summary>
	/// Gates every panel-showing method here; false from Start until StartShowingPanels or
	/// StartShowingPanelsLandscapeCheck sets it, and nothing in this class clears it again.
	/// </summary>
	public bool logoShowPanels { get; private set; }

	//	Script references
	[SerializeField] private GameObject mainUI = null;

	//	Field object references
	[SerializeField] private TMP_InputField emailIn = null;
	[SerializeField] private TMP_InputField pwIn = null;
	[SerializeField] private TMP_InputField checkPwIn = null;
	[SerializeField] private TMP_InputField clubnameIn = null;
	[SerializeField] private TMP_InputField nicknameIn = null;

	//	Object references
	[SerializeField] private Button clubNextBtn = null;
	[SerializeField] private Button nickNextBtn = null;
	[SerializeField] private LandingPagePanels panels = null;
	[SerializeField] private LandingFieldsErrors fieldErrors = null;

	private void Start ()
	{
		// The landing UI stays hidden until ShowLoginPanel or ShowTermsAndConditionsPanel runs
		// after panels are allowed.
		mainUI.SetActive (false);

		//	Set listeneres
		clubnameIn.GetComponent<InputFieldRegexValidator> ().onValidationChange.AddListener (ClubNameValid);
		nicknameIn.GetComponent<InputFieldRegexValidator> ().onValidationChange.AddListener (NicknameValid);

		// Both buttons start disabled until their validator first reports a valid value.
		clubNextBtn.interactable = false;
		nickNextBtn.interactable = false;

		logoAnimationFinished = false;
		logoShowPanels = false;
	}

	public void LoginClicked ()
	{
		GameManager.ShowLoading ();  // Show black loading is done in the main method. Following callbacks will decide what screen the player will be navigated to.

		// The result splits three ways: connected tries the login; not connected but server
		// healthy offers a retry; otherwise only the loading screen is closed.
		NetworkCheck.HasConnection ((hasConnection, isServerHealthy) => {
			if (hasConnection) {
				// Login uses only the response body on failure; the error code is not looked at.
				login.Login (emailIn.text, pwIn.text, (auth) => {
					fieldErrors.ClearErrors ();

					AuthManager.ProcessAuth (auth);

				}, (errorCode, body) => {

					ProcessLoginErrorResponse (body);
				});
			} else if (isServerHealthy) {
				// The retry callback re-enters LoginClicked from the top, so each retry shows
				// loading again, rechecks the connection and uses the current field texts.
				GameManager.ShowMessage (LanguageManager.Get("fail_login"), LanguageManager.Get("no_internet"), LanguageManager.Get("try_again"), LanguageManager.Get("cancel"), "", (obj) => {

					LoginClicked ();
				});
			} else {
				// Neither connection nor server is healthy; the version manager has told the player,
				// so only the loading screen is closed here.
				GameManager.CloseLoading ();
			}
		});
	}

	/// <summary>
	/// Unlike LoginClicked, the connection is only checked after the Facebook login fails, to
	/// choose between showing the error body, offering a retry, or just closing loading.
	/// </summary>
	public void FBLoginClicked ()
	{
		GameManager.ShowLoading ();

		login.LoginFacebook ((auth)=> {
			fieldErrors.ClearErrors ();
			AuthManager.ProcessAuth (auth);
		}, (errorCode, body) => {
			NetworkCheck.HasConnection ((hasConnection, isServerHealthy) => {
				if (hasConnection) {
					ProcessLoginErrorResponse (body);
				} else if (isServerHealthy) {
					GameManager.ShowMessage (LanguageManager.Get("fail_login"), LanguageManager.Get("no_internet"), LanguageManager.Get("try_again"), LanguageManager.Get("cancel"), "", (obj) => {

						FBLoginClicked ();
					});
				} else {
					GameManager.CloseLoading ();
				}
			});
		});
	}

	/// <summary>
	/// Turns a server error body into feedback. The two credential codes mark the password field
	/// through LandingFieldsErrors, and a Facebook failure gets its own localized dialog. Any other
	/// body is shown as-is under the generic login failure title; for example, "invalid_request"
	/// becomes a WrongPass field error.
	/// </summary>
	public void ProcessLoginErrorResponse( string body ) {
		switch (body) {
		case "invalid_request":
		case "invalid_user_passwoard":
			fieldErrors.SetError (AuthorisationErrors.WrongPass);
			break;
		case "failed_FB":
			GameManager.ShowError (LanguageManager.Get("fail_login_fb"), LanguageManager.Get("notif_fail_login_fb"));
			break;
		default:
			GameManager.ShowError (LanguageManager.Get("fail_login"), body);
			break;
		}
	}

	/// <summary>
	/// The first press only switches the manual login panel to register mode. Once showingRegister
	/// is true, a press submits if both password fields match exactly; otherwise it shows a
	/// mismatch message without calling the server.
	/// </summary>
	public void RegisterClicked ()
	{
		if (panels.showingRegister) {
			if (pwIn.text == checkPwIn.text) {
				login.Register (emailIn.text, pwIn.text, (auth) => {
					fieldErrors.ClearErrors ();

					AuthManager.ProcessAuth (auth);

				}, (errorCode, body) => {
					// With code 0 the body string is matched against known field errors instead of
					// the code; in both paths an unmatched value shows the generic unspecified
					// error.
					if (errorCode == 0) {
						if( !fieldErrors.SetError( body ) )
							GameManager.ShowErrorMessage( LanguageManager.Get("unspecified_error"));
					} else if( !fieldErrors.SetError( errorCode ) ) {
						GameManager.ShowErrorMessage( LanguageManager.Get("unspecified_error"));
					} else {
						GameManager.ShowError (LanguageManager.Get("fail_register"), body);
					}
				});
			} else {
				GameManager.ShowMessage (LanguageManager.Get("incorrect_pass"), LanguageManager.Get("inc_pass_no_match"), LanguageManager.Get("continue"));
			}
		} else {
			panels.ShowRegistering ();
		}
	}

	/// <summary>
	/// Called before panels are allowed, it re-queues itself through WaitShowPanels and runs again
	/// once logoShowPanels turns true; this variant also closes the loading screen.
	/// </summary>
	public void ShowLoginPanel ()
	{
		if (logoShowPanels) {
			GameManager.CloseLoading ();
			mainUI.SetActive (true);
			panels.ShowPrimaryLogin ();
		} else {
			StartCoroutine (WaitShowPanels (ShowLoginPanel));
		}
	}

	/// <summary>
	/// Same deferral as ShowLoginPanel, but the loading screen is left as it is.
	/// </summary>
	public void ShowTermsAndConditionsPanel ()
	{
		if (logoShowPanels) {
			mainUI.SetActive (true);
			panels.ShowTerms ();
		} else {
			StartCoroutine (WaitShowPanels (ShowTermsAndConditionsPanel));
		}
	}

	/// <summary>
	/// On a failed check CheckClubName has already shown the reason, so nothing more happens here
	/// and the club name panel stays.
	/// </summary>
	public void ShowNickNamePanel ()
	{
		CheckClubName ((isValid) => {
			if (isValid) {
				GameManager.CloseLoading ();
				panels.ShowNickName ();
			}
		});
	}

	/// <summary>
	/// The nickname is validated on the server first; only a valid one leads on to the connectivity
	/// check and the club creation request.
	/// </summary>
	public void CreateClub ()
	{
		CheckNickname ((isValid) => {
			if (isValid) {
				GameManager.ShowLoading ();

				NetworkCheck.HasConnection ((hasConnection, isServerHealthy) => {
					if (hasConnection) {
						GameManager.ShowLoading ();

						// The typed names are stored on the user's club first, so the request body
						// reads them back from user.club together with the email, location and
						// Facebook id.
						user.club.name = clubnameIn.text;
						user.club.pManagerName = nicknameIn.text;

						Dictionary<string, object> body = new Dictionary<string, object>();
						body.Add ("pClubName", user.club.name);
						body.Add ("email", user.club.email);
						body.Add ("pLocation", user.club.pLocationId);
						body.Add ("pManagerName", user.club.pManagerName);
						body.Add ("facebookId", user.club.facebookId);
						Debug.Log(HTTPCall.DicToJson(body));

						// user.ready is set whatever the outcome; on success the user data is
						// refreshed and, once ready, the home item is cleared and team selection
						// is loaded.
						HTTPCall.APIPut ("pclubs", body, (success, headers, body2) => {
							user.ready = true;

							if (success) {
								user.RefreshData ((ready) => {
									if (ready) {
										NavigationManager.SetHomeItem (null);
										NavigationManager.LoadScene (SolmebexScenes.TeamSelection);
									}
								}, true, true);
							} else {
								GameManager.ShowError (LanguageManager.Get ("fail_create_club"), body2);
							}
						});
					} else if (isServerHealthy) {
						GameManager.ShowMessage (LanguageManager.Get (""), LanguageManager.Get ("no_internet"), LanguageManager.Get ("continue"));
					} else {
						GameManager.CloseLoading ();
					}
				});
			}
		});
	}

	//	Animation stuff
	private IEnumerator WaitShowPanels (System.Action onFinished) {
		// Polls once per frame; if the flag never turns true the coroutine keeps running and
		// onFinished is never called.
		while (! logoShowPanels) {
			yield return null;
		}
		onFinished.Invoke ();
	}

	public void StartShowingPanels () {
		logoShowPanels = true;
	}

	/// <summary>
	/// Only the landscape case sets the flag here, so in portrait the panels keep waiting for
	/// StartShowingPanels.
	/// </summary>
	public void StartShowingPanelsLandscapeCheck () {
		if (OrientationManager.IsLandscape ()) {
			logoShowPanels = true;
		}
	}

	public void LogoAnimationFinished () {
		logoAnimationFinished = true;
	}

	//	Check club name validity
	private void CheckClubName (System.Action<bool> onIsValid)
	{
		// true selects the club name field; the name passes only when pClubNameErrors is empty,
		// otherwise the first error is shown and false is passed on.
		CheckValidCredential (true, clubnameIn.text, (err) => {
			if (err.validationErrors.pClubNameErrors.Count == 0) {
				onIsValid.Invoke(true);
			} else {
				GameManager.ShowErrorResponse(LanguageManager.Get("invalid_club_name"), err.validationErrors.pClubNameErrors[0]);
				onIsValid.Invoke(false);
			}
		});
	}

	private void CheckNickname (System.Action<bool> onIsValid)
	{
		CheckValidCredential (false, nicknameIn.text, (err) => {
			if (err.validationErrors.pManagerNameErrors.Count == 0) {
				onIsValid.Invoke(true);
			} else {
				GameManager.ShowErrorResponse(LanguageManager.Get("invalid_nickname"), err.validationErrors.pManagerNameErrors[0]);
				onIsValid.Invoke(false);
			}
		});
	}

	/// <summary>
	/// Listener for the club name validator, so the button follows each validation change.
	/// </summary>
	void ClubNameValid (bool isValid)
	{
		clubNextBtn.interactable = isValid;
	}

	void NicknameValid (bool isValid)
	{
		nickNextBtn.interactable = isValid;
	}

	/// <summary>
	/// PUTs a one-field JSON body to pclubs/validations, naming the same field in the query. For
	/// example, club name Lions sends {"pClubName":"Lions"} with fields=pClubName. onSuccess runs
	/// only when the request succeeds and the reply parses into UserRegisterErrors; a parse
	/// exception or a failed request shows an error instead, and the callback is not called.
	/// </summary>
	private void CheckValidCredential (bool clubNotManagerName, string value, System.Action<UserRegisterErrors> onSuccess)
	{
		GameManager.ShowLoading ();

		string fields = clubNotManagerName ? "pClubName" : "pManagerName";
		string body = "{\"" + (clubNotManagerName ? "pClubName" : "pManagerName") + "\":\"" + value + "\"}";
		HTTPCall.APIPut ("pclubs/validations?fields="+fields, body, (success, headers, body2) => {
			if (success) {
				Debug.Log (body2);
				try {
					UserRegisterErrors registerErrors = JsonUtility.FromJson<UserRegisterErrors> (body2);
					onSuccess.Invoke (registerErrors);
				} catch (System.Exception e) {
					GameManager.ShowErrorException (LanguageManager.Format("fail_validate", clubNotManagerName ? LanguageManager.Get("club_name", ModifierType.LowerCase) : LanguageManager.Get("nickname", RenneVo.Tools.ModifierType.LowerCase)), e, body2, "defaultErrorMessage");
				}
			} else {
				GameManager.ShowError (LanguageManager.Format("fail_validate", clubNotManagerName ? LanguageManager.Get("club_name", ModifierType.LowerCase) : LanguageManager.Get("nickname", RenneVo.Tools.ModifierType.LowerCase)), body2);
			}
		});
	}

	//	Browser page
	public void ForgotPassword ()
	{
		// Opens the password reset page in the browser.
		SolmebexUtilities.OpenURL ("https://www.game-portal.example/forgotpassword");
	}

	//	Show language and how to play panels
	public void LoadSettings ()
	{
		// Leaves the landing scene for the settings scene.
		NavigationManager.LoadScene (SolmebexScenes.Settings);
	}
}
