/*
 * Drives one modal panel that shows either an error or a message with up to four buttons. Every
 * Show method fills the text through SetMessage, stores the callbacks and their parameters in
 * fields, and toggles the buttons. It then shows the panel, closes the loading indicator and
 * blocks input through GameManager. A button handler later plays a click, runs its stored callback
 * with its stored parameters and calls Close, which restores input and hides the panel. Showing
 * and hiding raise the static onShowPanel and onHidePanel events for any listener.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using RenneVo.Tools;

public class NotificationPanel : MonoBehaviour {
  public TMP_Text tmp_title, tmp_message;
  public Text errorDesc;

  public Button mainBtn, secondaryBtn, thirdBtn, shareBtn;
  /// <summary>
  /// Static, so subscribers hear about every panel instance; SetActive raises them after toggling
  /// the GameObject.
  /// </summary>
  public static event Action onShowPanel, onHidePanel;

    /// <summary>
    /// Overwritten by each Show call and read only by the matching Close method. Every error
    /// overload replaces only the main pair but hides the other buttons, so stale secondary, third
    /// or share callbacks cannot be reached.
    /// </summary>
    private Action<object> mainCallback, secondaryCallback, thirdCallback;
    private Action shareCallback;

    private object mainParameters, secondaryParameters, thirdParameters;

    private void SetActive(bool active) {
        gameObject.SetActive(active);
        if (active) {
            if (onShowPanel != null) {
                onShowPanel();
            }
        } else {
            if (onHidePanel != null) {
                onHidePanel();
            }
        }
    }

    /// <summary>
    /// A null or empty message or error becomes empty text, and a non-empty error is prefixed, so
    /// "404" shows as "EC: 404". The title is assigned as given.
    /// </summary>
    public void SetMessage(string ttl, string msg, string error) {
        tmp_title.text = ttl;

        if (string.IsNullOrEmpty(msg)) {
            tmp_message.text = string.Empty;
        } else {
            tmp_message.text = msg;
        }

        if (string.IsNullOrEmpty(error)) {
            errorDesc.text = string.Empty;
        } else {
            errorDesc.text = "EC: " + error;
        }
    }

    public void ShowError(string title, ErrorResponse error, Action<object> callback, object parameters, string errorCode) {
        string message = error.shortDescription;

        Debug.LogError(error.ToString());

        mainCallback = callback;
        mainParameters = parameters;

        // An errorCode argument takes precedence; only when it is null or empty is the code from
        // the ErrorResponse shown.
        SetMessage(title, message, string.IsNullOrEmpty(errorCode) ? error.errorCode.ToString() : errorCode);

        mainBtn.gameObject.SetActive(true);
        secondaryBtn.gameObject.SetActive(false);
        thirdBtn.gameObject.SetActive(false);
        shareBtn.gameObject.SetActive(false);
        mainBtn.GetComponentInChildren<Text>().text = LanguageManager.Get("close");

        // The panel stays up and input stays blocked until a button handler or Close runs.
        SetActive(true);
        GameManager.CloseLoading();
        GameManager.AllowInput(false);
    }

    /// <summary>
    /// Shows no title, and an empty errorCode leaves the code line blank.
    /// </summary>
    public void ShowError(string message, Action<object> callback, object parameters, string errorCode) {
        mainCallback = callback;
        mainParameters = parameters;

        SetMessage(string.Empty, message, errorCode);

        mainBtn.gameObject.SetActive(true);
        secondaryBtn.gameObject.SetActive(false);
        thirdBtn.gameObject.SetActive(false);
        shareBtn.gameObject.SetActive(false);
        mainBtn.GetComponentInChildren<Text>().text = LanguageManager.Get("close");

        SetActive(true);
        GameManager.CloseLoading();
        GameManager.AllowInput(false);
    }

    public void ShowError(string title, string body, Action<object> callback, object parameters, string errorCode) {
        ErrorResponse error = null;

        // Parse exceptions are swallowed so that any body, including plain text, still yields a
        // message below.
        try {
            error = JsonUtility.FromJson<ErrorResponse>(body);
        } catch (Exception) {
        }

        string message = string.Empty;
        string log = string.Empty;

        if (error == null) {
            Debug.LogErrorFormat("Error unparsable. Body Content: {0}", body);

            // Empty bodies get a readable message instead: no_internet when there is no
            // connection, otherwise no_data. A non-empty unparsable body is shown raw.
            if (string.IsNullOrEmpty(body)) {
                //Set message to something the user understands
                if (!NetworkCheck.HasConnection()) {
                    message = LanguageManager.Get("no_internet");
                } else {
                    message = LanguageManager.Get("no_data");
                }
            } else {
                message = body;
            }
        } else {
            message = error.shortDescription;
            log = error.ToString();
        }

        //Has error but empty short description. Set as defaultErrorMessage.
        if (string.IsNullOrEmpty(message)) {
            message = LanguageManager.Get("default_error_message");
        }


        // Code precedence is the errorCode argument, else the parsed error's code, else the empty
        // argument as it came in. Only a parsed error supplies a log line.
        ShowError(title, message, string.IsNullOrEmpty(errorCode) && error != null ? error.errorCode.ToString() : errorCode, log, callback, parameters);
    }

    public void ShowError(string title, string message, Exception e, string body, Action<object> callback, object parameters, string errorCode) {
        if (e != null) {
            Debug.LogError(e);
        }

        // The prefix makes the log non-empty, so the private overload always logs the body here,
        // even when the body is null or empty.
        ShowError(title, message, errorCode, "Error thrown with body:\n" + body, callback, parameters);
    }

    /// <summary>
    /// Shared tail of the string-based error overloads. Unlike the two public overloads above, it
    /// labels the main button with continue rather than close.
    /// </summary>
    private void ShowError(string title, string message, string errorCode, string log, Action<object> callback, object parameters) {
        if (!string.IsNullOrEmpty(log)) {
            Debug.LogError(log);
        }
            
        mainCallback = callback;
        mainParameters = parameters;

        SetMessage(title, message, errorCode);

        mainBtn.gameObject.SetActive(true);
        secondaryBtn.gameObject.SetActive(false);
        thirdBtn.gameObject.SetActive(false);
        shareBtn.gameObject.SetActive(false);
        mainBtn.GetComponentInChildren<Text>().text = LanguageManager.Get("continue");

        SetActive(true);
        GameManager.CloseLoading();
        GameManager.AllowInput(false);
    }

    /// <summary>
    /// Each button appears only when its label is non-empty, with the label written to the Text on
    /// its first child. All four callbacks and three parameter slots are replaced, including with
    /// null, so callbacks from an earlier message are cleared.
    /// </summary>
    public void ShowMessage(string title, string message, string mainTxt, string secondaryTxt, string thirdTxt = "", string shareTxt = "", Action<object> mainCallback = null, Action<object> secondaryCallback = null, Action<object> thirdCallback = null, Action shareCallback = null, object mainParameters = null, object secondaryParameters = null, object thirdParameters = null) {
        SetMessage(title, message, string.Empty);

        this.mainCallback = mainCallback;
        this.secondaryCallback = secondaryCallback;
        this.thirdCallback = thirdCallback;
        this.shareCallback = shareCallback;

        this.mainParameters = mainParameters;
        this.secondaryParameters = secondaryParameters;
        this.thirdParameters = thirdParameters;

        if (!string.IsNullOrEmpty(mainTxt)) {
            mainBtn.gameObject.SetActive(true);
            mainBtn.transform.GetChild(0).GetComponent<Text>().text = mainTxt;
        } else {
            mainBtn.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(secondaryTxt)) {
            secondaryBtn.gameObject.SetActive(true);
            secondaryBtn.transform.GetChild(0).GetComponent<Text>().text = secondaryTxt;
        } else {
            secondaryBtn.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(thirdTxt)) {
            thirdBtn.gameObject.SetActive(true);
            thirdBtn.transform.GetChild(0).GetComponent<Text>().text = thirdTxt;
        } else {
            thirdBtn.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(shareTxt)) {
            shareBtn.gameObject.SetActive(true);
            shareBtn.transform.GetChild(0).GetComponent<Text>().text = shareTxt;
        } else {
            shareBtn.gameObject.SetActive(false);
        }

        SetActive(true);
        GameManager.CloseLoading();
        GameManager.AllowInput(false);
    }

    public void CloseMain() {
        MasterSoundController.instance.PlayClick();

        // In each Close method the callback runs while the panel is still active. Close follows,
        // so if the callback shows this same panel again, it is hidden right after.
        if (mainCallback != null) {
            mainCallback(mainParameters);
        }

        Close();
    }

    public void CloseSecondary() {
        MasterSoundController.instance.PlayClick();

        if (secondaryCallback != null) {
            secondaryCallback(secondaryParameters);
        }

        Close();
    }

    public void CloseThird() {
        MasterSoundController.instance.PlayClick();

        if (thirdCallback != null) {
            thirdCallback(thirdParameters);
        }

        Close();
    }

    public void CloseShare() {
        MasterSoundController.instance.PlayClick();

        if (shareCallback != null) {
            // The share callback takes no parameters, unlike the other three.
            shareCallback();
        }

        Close();
    }

    public void Close() {
        // Input is re-enabled before the panel hides and onHidePanel fires.
        GameManager.AllowInput(true);
        SetActive(false);
    }

    #region PerkUpgradePopup
    /// <summary>
    /// Only an upgradeable perk opens the prompt; otherwise the loading indicator is closed and
    /// nothing is shown. The physio, scouting and medical perks get a body text, and the other
    /// types leave it empty. The main button opens the upgrade screen for the perk, while the
    /// return button has no callback and only closes the panel.
    /// </summary>
    public void ShowPerkUpgrade(Perks perkType) {
        if (GameManager.perksManager.IsUpgradeable(perkType)) {
            string title = string.Empty;
            string body = string.Empty;
            string upgrade = LanguageManager.Format("upgrade_perk", perkType.ToDescription());
            switch (perkType) {
            case Perks.physioTeam:
                title = LanguageManager.Get("no_subs");
                body = LanguageManager.Get("notif_no_subs");
                break;
            case Perks.scoutingTeam:
                title = LanguageManager.Get("no_transfers");
                body = LanguageManager.Get("notif_no_transfers");
                break;
            case Perks.medicalTeam:
                title = LanguageManager.Get("no_challenges");
                body = LanguageManager.Get("notif_no_challenges");
                break;
            case Perks.financeTeam:
                title = LanguageManager.Get("upgrade_finance");
                break;
            case Perks.merchandiseStore:
                title = LanguageManager.Get("upgrade_merch");
                break;
            case Perks.stadium:
                title = LanguageManager.Get("upgrade_stadium");
                break;
            case Perks.trainingComplex:
                title = LanguageManager.Get("upgrade_training");
                break;
            }

            ShowMessage(title, body, upgrade, LanguageManager.Get("return"), string.Empty, string.Empty, (obj) => {
                UpgradePerksController.instance.Show(perkType);
            }, null, null, null);
        } else {
            GameManager.CloseLoading();
        }
    }
    #endregion
}
