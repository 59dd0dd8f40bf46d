/*
 * Colours the registration, club-name and manager-name input fields to flag authorisation errors.
 * Numeric codes and server message strings are both mapped onto AuthorisationErrors and handed to
 * one handler. That handler tints either the email fields or both password fields with the error
 * colours, or restores the normal colours. ClearErrors resets every field, including the club and
 * manager fields that no error path here sets.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LandingFieldsErrors : MonoBehaviour {

	[SerializeField]
	[Header("Registration")]
	private Image emailBg;
	[SerializeField]
	private Image passBg;
	[SerializeField]
	private Image passConfirmBg;
	[SerializeField]
	private TMP_Text emailTxt;
	[SerializeField]
	private TMP_Text emailPh;
	[SerializeField]
	private TMP_Text passTxt;
	[SerializeField]
	private TMP_Text passPh;
	[SerializeField]
	private TMP_Text passConfirmTxt;
	[SerializeField]
	private TMP_Text passConfirmPh;

	[Space]
	[Header("Club Naming")]
	[SerializeField]
	private Image clubNameBg;
	[SerializeField]
	private TMP_Text clubNameTxt;
	[SerializeField]
	private TMP_Text clubNamePh;

	[Space]
	[Header("Manager Naming")]
	[SerializeField]
	private Image managerNameBg;
	[SerializeField]
	private TMP_Text managerNameTxt;
	[SerializeField]
	private TMP_Text managerNamePh;

	[Space]
	[Header("Colours")]
	[SerializeField]
	private Color errorBack;
	[SerializeField]
	private Color errorText;
	[SerializeField]
	private Color errorPhTxt;
	[SerializeField]
	private Color normalBack;
	[SerializeField]
	private Color normalText;
	[SerializeField]
	private Color placeholderText;

	public bool SetError(int errorCode){
		// The code is turned into its decimal text and parsed by EnumsHelper; when that gives null
		// or GeneralError, nothing changes and false is returned.
		AuthorisationErrors? err = EnumsHelper.TryParse<AuthorisationErrors> (errorCode.ToString ());
		if (err != null && err.Value != AuthorisationErrors.GeneralError) {
			SetError (err.Value);
			return true;
		}
		return false;
	}

	public bool SetError(string error){
		// Only these exact, case-sensitive messages are recognised; anything else returns false
		// and leaves the fields as they are.
		switch (error) {
		case "invalid email address":
		case "email is required":
			SetError (AuthorisationErrors.InvalidEmail);
			break;
		case "user_exists":
			SetError (AuthorisationErrors.EmailExists);
			break;
		case "password is required":
		case "invalid_password":
			SetError (AuthorisationErrors.WrongPass);
			break;
		default:
			return false;
		}
		return true;
	}

	public void SetError(AuthorisationErrors error){
		// Only the email or password group is tinted, and other groups keep their current colours,
		// so earlier errors stay visible until cleared. ExpiredToken and None clear every field,
		// and unlisted members such as GeneralError change nothing.
		switch (error) {
		case AuthorisationErrors.InvalidEmail:
		case AuthorisationErrors.EmailExists:
		case AuthorisationErrors.UserDisabled:
			SetInvalidEmail (true);
			break;
		case AuthorisationErrors.WrongPass:
			SetInvalidPassword (true);
			break;
		case AuthorisationErrors.WeakPass:
		case AuthorisationErrors.PassShort:
			SetInvalidPassword (true);
			break;
		case AuthorisationErrors.ExpiredToken:
		case AuthorisationErrors.None:
			ClearErrors ();
			break;
		}
		// Runs for every error, including the clearing cases.
		Debug.LogError ("Landing Fields Error: " + error.ToString());
	}

	private void SetInvalidEmail(bool invalid){
		emailBg.color = (invalid ? errorBack : normalBack);
		emailPh.color = (invalid ? errorPhTxt : placeholderText); 
		emailTxt.color = (invalid ? errorText : normalText);
	}

	/// <summary>
	/// The password and its confirmation field are always flagged or cleared together.
	/// </summary>
	private void SetInvalidPassword(bool invalid){
		passBg.color = (invalid ? errorBack : normalBack);
		passPh.color = (invalid ? errorPhTxt : placeholderText);
		passTxt.color = (invalid ? errorText : normalText);
		passConfirmBg.color = (invalid ? errorBack : normalBack);
		passConfirmPh.color = (invalid ? errorPhTxt : placeholderText);
		passConfirmTxt.color = (invalid ? errorText : normalText);
	}

	public void ClearErrors(){
		SetInvalidEmail (false);
		SetInvalidPassword (false);
		clubNameBg.color = normalBack;
		clubNamePh.color = placeholderText;
		clubNameTxt.color = normalText;
		managerNameBg.color = normalBack;
		managerNameTxt.color = normalText;
		managerNamePh.color = placeholderText;
	}
}
