/*
 * Runs the wheel mini-game screen by keeping spin counts on screen and turning a button press or
 * any swipe into a server spin. While the request is in flight the wheel spins with no target. It
 * then stops on the slice the server chose, and the winnings popup opens. Free spins earned by
 * watching an ad and spins bought with coins go through a second endpoint that returns the whole
 * club. All paths read and replace user.club, and GameManager.allowInput blocks a new spin until
 * the winnings popup is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using System.Collections.Generic;

using RenneVo.Tools;

public class WheelMiniGameController : SceneController {

    #region Attributes
    [SerializeField] private SpinWheel wheel = null;
    [SerializeField] private Text spinCount = null;

    [SerializeField] private GameObject landscape_Btns = null;
    [SerializeField] private GameObject portrait_Btn = null;
    [SerializeField] private RectTransform wheelTr = null;
    [SerializeField] private CanvasGroup buttonCanvas = null;
    /// <summary>
    /// The winnings popup is hidden in Start and shown after each successful spin. Its onContinue
    /// is the only path that re-enables input after a win.
    /// </summary>
    [SerializeField] private WheelMiniGameWinnings winnings = null;

    /// <summary>
    /// Both the portrait and landscape copies of the free-spin button and its label are always
    /// updated together, so either layout is current when orientation changes.
    /// </summary>
    [SerializeField] private Button freeSpin_Portrait = null;
    [SerializeField] private Button freeSpin_Landscape = null;
    
    [SerializeField] private Text freeSpinLeft_Portrait = null;
    [SerializeField] private Text freeSpinLeft_Landscape = null;

    #endregion

    /// <summary>
    /// These subscriptions are undone in OnDestroy. Every swipe, in any direction, calls Spin.
    /// </summary>
    void Start() {
        User.UserRefreshed += UserRefreshed;
        OrientationManager.onOrientationChange += Setup;
        winnings.SetActive(false);
        SwipeManager.OnSwipeDetected += Swiped;
    }

    /// <summary>
    /// Sets the spin label and layout once on entry. Setup also refreshes the free-spin labels, so
    /// user.club must already be available.
    /// </summary>
    public void Initialise(PClub club, bool isLandscape) {
        UserRefreshed(club);
        Setup(isLandscape);
    }

    /// <summary>
    /// Only Portrait and PortraitUpsideDown count as portrait. Every other orientation value,
    /// including any that is not landscape, gets the landscape layout.
    /// </summary>
    private void Setup(ScreenOrientation orientation) {
        bool isLandscape = true;
        switch(orientation) {
            case ScreenOrientation.Portrait:
            case ScreenOrientation.PortraitUpsideDown:
                isLandscape = false;
                break;
        }
        Setup(isLandscape);
    }

    private void Setup(bool isLandscape) {
        landscape_Btns.SetActive(isLandscape);
        portrait_Btn.SetActive(!isLandscape);

        if(!isLandscape) {
            // Portrait: inset 20 left, right and top, and 250 at the bottom to leave room for the
            // single button below the wheel.
            wheelTr.offsetMin = new Vector2(20, 250);
            wheelTr.offsetMax = new Vector2(-20, -20);
        }
        else {
            // Landscape: inset 20 on three sides and 300 on the right, leaving a column for the
            // button group.
            wheelTr.offsetMin = new Vector2(20, 20);
            wheelTr.offsetMax = new Vector2(-300, -20);
        }

        CheckFreeSpinCount();
    }

    /// <summary>
    /// Updates only the paid-spin count. The free-spin labels are refreshed separately by
    /// CheckFreeSpinCount.
    /// </summary>
    public void UserRefreshed(PClub club) {
        spinCount.text = club.remainingWheelSpins.ToString();
    }

    private void Swiped(Swipe swipeDirection, Vector2 swipeVelocity) {
        Spin();
    }

    #region Button Clicks
    /// <summary>
    /// Uses paid spins first. With none left, it offers an ad if free spins remain, and otherwise
    /// shows a message only.
    /// </summary>
    public void Spin() {
        // Input stays blocked from a spin start until winnings are dismissed, so swipes and
        // presses during a spin are ignored here.
        if(!GameManager.allowInput) {
            return;
        }

        if(user.club.remainingWheelSpins > 0) {
            buttonCanvas.interactable = false;
            GameManager.AllowInput(false);
            // Starts an open-ended spin so the wheel moves while the server decides the result.
            wheel.StartWheelSpin();

            HTTPCall.APIPut("minigames/wheel/pclubs/default/results", string.Empty, (success, head, body) => {
                if(success) {
                    try {
						WheelSpinResponse spinResponse = JsonUtility.FromJson<WheelSpinResponse>(body);

                        // Spin count is pushed at once, while the balances wait on a copy until
                        // the wheel stops, so winnings do not appear before the animation ends.
                        user.club.remainingWheelSpins = spinResponse.remainingWheelSpins;
                        user.UpdateUserClub(user.club);

                        Serializer<PClub> cloner = new Serializer<PClub>("01234567890123456789012345678901");
                        PClub afterSpinClub = cloner.Clone(user.club);
                        afterSpinClub.pFinancialBalance = spinResponse.pFinancialBalance;
                        afterSpinClub.pCoinsBalance = spinResponse.pCoinsBalance;

                        // Set before the result spin, so the popup's Continue restores input and
                        // buttons after the player has seen the prize.
                        winnings.onContinue = delegate {
                            GameManager.AllowInput(true);
                            buttonCanvas.interactable = true;
                        };

                        // The server result counts from 1 and the wheel index from 0. A result of
                        // 3 lands on index 2.
                        wheel.StartWheelSpin(spinResponse.wheelSpinResult-1, delegate(int resultIndex) {
                            winnings.Initialise(wheel.GetWinningItem());
                            winnings.Animate(null);

                            user.UpdateUserClub(afterSpinClub);

                            // Input is blocked again here, so it stays blocked while the popup is
                            // open, until onContinue reopens it.
                            GameManager.AllowInput(false);

                            #region Firebase
                            // An analytics failure is swallowed so it cannot interrupt the
                            // winnings flow.
                            try {
                                FirebaseAnalyticsController.FirebaseLogEvent("wheelSpin", new Dictionary<string, string>());
                            }
                            catch(System.Exception e) { }
                            #endregion
                        });

                        GameManager.AllowInput(false);
                    }
                    catch(System.Exception ex) {
                        // Stops the open-ended spin and restores input and buttons, because the
                        // success callback that would have done so will not run.
                        wheel.StopWheelSpin();

                        GameManager.AllowInput(true);
                        buttonCanvas.interactable = true;

                        GameManager.ShowErrorException(LanguageManager.Get("fail_spin"), ex, body);

                        #region Firebase
                        // The body may not be an error object. The nested try keeps a failed parse
                        // from escaping the outer catch.
                        try {
                            ErrorResponse error = JsonUtility.FromJson<ErrorResponse>(body);
                            string eventName = "wheelSpinError";
                            Dictionary<string, string> data = new Dictionary<string, string>();
                            data.Add("errorCode", error.errorCode.ToString());
                            FirebaseAnalyticsController.FirebaseLogEvent(eventName, data);
                        }
                        catch(System.Exception e) {
                            Debug.Log("Failed to send Firebase event" + "wheelSpinError");
                        }
                        #endregion
                    }
                }
                else {
                    // Same recovery as the parse-failure branch, but the error is shown without an
                    // exception.
                    wheel.StopWheelSpin();

                    GameManager.AllowInput(true);
                    buttonCanvas.interactable = true;

                    GameManager.ShowError(LanguageManager.Get("fail_spin"), body);
                    
                    #region Firebase
                    try {
                        ErrorResponse error = JsonUtility.FromJson<ErrorResponse>(body);
                        string eventName = "wheelSpinError";
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data.Add("errorCode", error.errorCode.ToString());
                        FirebaseAnalyticsController.FirebaseLogEvent(eventName, data);
                    }
                    catch(System.Exception e) {
                        Debug.Log("Failed to send Firebase event" + "wheelSpinError");
                    }
                    #endregion
                }
            });
        }
        else if(user.club.remainingFreeSpins > 0) {
            // Confirming calls WatchAd. No spin happens from this branch directly.
            GameManager.ShowMessage(LanguageManager.Get("no_spins"), LanguageManager.Get("notif_no_spins_watchAd"), LanguageManager.Get("watch_ad"), LanguageManager.Get("continue"), string.Empty,
                                    delegate { WatchAd(); });
        }
        else {
            GameManager.ShowMessage(LanguageManager.Get("no_spins"), LanguageManager.Get("notif_no_spins_coins"), LanguageManager.Get("continue"));
        }
    }

    /// <summary>
    /// Shows an ad and, once it is rewarded, requests one extra spin through AdWatched.
    /// </summary>
    public void WatchAd() {
        GameManager.ShowLoadingWithoutSafety();

        // Track counts before
        FirebaseAnalyticsController.AddBeforeVariable("freeSpinsBefore", user.club.remainingFreeSpins.ToString());

        // First callback: reward, which requests the spin. Second: completion without reward,
        // which only logs with isError false and closes the loading overlay. Third: failure to
        // load, which logs the message.
        SolmebexAdManager.instance.rewardVideoAd.ShowFreeSpins((reward) => {
            AdWatched();
        }, () => {
            #region Firebase
            string eventName = "getSpinAdvertError";
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("freeSpinsBefore", FirebaseAnalyticsController.GetBeforeVariable("freeSpinsBefore"));
            data.Add("freeSpinsAfter", user.club.remainingFreeSpins.ToString());
            data.Add("isError", "false");
            FirebaseAnalyticsController.FirebaseLogEvent(eventName, data);
            #endregion

            GameManager.CloseLoading();
        }, (failedEventArgs) => {
            #region Firebase
            string eventName = "getSpinAdvertError";
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("freeSpinsBefore", FirebaseAnalyticsController.GetBeforeVariable("freeSpinsBefore"));
            data.Add("freeSpinsAfter", user.club.remainingFreeSpins.ToString());
            data.Add("isError", "true");
            data.Add("errorCode", failedEventArgs.Message);
            FirebaseAnalyticsController.FirebaseLogEvent(eventName, data);
            #endregion

            // AdWatched is passed as the callback of the error dialog, so the spin request can
            // still go out from there.
            GameManager.ShowError(LanguageManager.Get("fail_load_ad"), LanguageManager.Get("notif_failed_load_ad_minigame"), delegate { AdWatched(); });
        });
    }

    /// <summary>
    /// Asks the server to add one spin and expects the updated club in reply.
    /// </summary>
    private void AdWatched() {
        GameManager.ShowLoading();

        // Cheeky way of getting club ids
        // Not having to call GetCurrentUser() and access the ids can prevent synchornisation issues
        string url = "minigames/wheel/pclubs/default/spins";

        HTTPCall.APIPut(url, "{\"spinsToAdd\":1}", (success, head, body) => {
            if(success) {
                try {
                    PClub newClub = JsonUtility.FromJson<PClub>(body);

                    // Only a club passing IsValid replaces user.club. Otherwise the local counts
                    // are adjusted instead.
                    if(newClub.IsValid) {
                        user.UpdateUserClub(newClub);
                        CheckFreeSpinCount();

                        #region Firebase
                        string eventName = "getSpinAdvert";
                        Dictionary<string, string> data = new Dictionary<string, string>();
                        data.Add("freeSpinsBefore", FirebaseAnalyticsController.GetBeforeVariable("freeSpinsBefore"));
                        data.Add("freeSpinsAfter", user.club.remainingFreeSpins.ToString());
                        FirebaseAnalyticsController.FirebaseLogEvent(eventName, data);
                        #endregion

                        GameManager.ShowMessage(LanguageManager.Get("thank_you"), LanguageManager.Get("notif_free_spin"), LanguageManager.Get("continue"));
                    }
                    else {
                        // Local fallback moves one free spin into paid spins. With 3 free and 0
                        // paid, the counts become 2 and 1.
                        user.club.remainingFreeSpins = user.club.remainingFreeSpins - 1;
                        user.club.remainingWheelSpins = user.club.remainingWheelSpins + 1;

                        GameManager.ShowErrorException(LanguageManager.Get("thank_you"), null, body, LanguageManager.Get("notif_fail_free_spin"), null, null, "NoIdentity");

                        CheckFreeSpinCount();
                    }
                }
                catch(System.Exception ex) {
                    // Same local fallback when the body cannot be parsed at all.
                    user.club.remainingFreeSpins = user.club.remainingFreeSpins - 1;
                    user.club.remainingWheelSpins = user.club.remainingWheelSpins + 1;

                    GameManager.ShowErrorException(LanguageManager.Get("thank_you"), ex, body, LanguageManager.Get("notif_fail_free_spin"));

                    CheckFreeSpinCount();
                }
            }
            else {
                // If the error body cannot be parsed, only a log line is written. The user still
                // sees the error below.
                try {
                    ErrorResponse error = JsonUtility.FromJson<ErrorResponse>(body);

                    #region Firebase
                    string eventName = "getSpinAdvertError";
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("freeSpinsBefore", FirebaseAnalyticsController.GetBeforeVariable("freeSpinsBefore"));
                    data.Add("freeSpinsAfter", user.club.remainingFreeSpins.ToString());
                    data.Add("isError", "true");
                    data.Add("errorCode", error.errorCode.ToString());
                    FirebaseAnalyticsController.FirebaseLogEvent(eventName, data);
                    #endregion
                }
                catch {
                    Debug.LogError("AppsFlyer: Failed to send getSpinAdvert");
                }

                GameManager.ShowError(LanguageManager.Get("fail_free_spin"), body);
            }
        });
    }

    /// <summary>
    /// The 10-coin check is client-side. The request sends only the spin count, 2.
    /// </summary>
    public void BuySpinsA() {
        if(user.club.pCoinsBalance < 10) {
            GameManager.ShowMessage(LanguageManager.Get("no_coins"), LanguageManager.Get("notif_no_coins_spin"), LanguageManager.Get("open_shop"), LanguageManager.Get("continue"), string.Empty,
                                    delegate { NavigationManager.LoadScene(SolmebexScenes.Shop, NavigationState.Default); });
        }
        else {
            GameManager.ShowLoading();

            // Cheeky way of getting club ids
            // Not having to call GetCurrentUser() and access the ids can prevent synchornisation issues
            string url = "minigames/wheel/pclubs/default/spins";

            HTTPCall.APIPut(url, "{\"spinsToAdd\":2}", (success, head, body) => {
                if(success) {
                    try {
                        PClub newClub = JsonUtility.FromJson<PClub>(body);
                        user.UpdateUserClub(newClub);

                        GameManager.ShowMessage(LanguageManager.Get("thank_you"), LanguageManager.Get("notif_bought_spins_A"), LanguageManager.Get("continue"));
                    }
                    catch(System.Exception e) {
                        // Parse failure adds the 2 spins locally. The coin balance is left as it
                        // was.
                        user.club.remainingWheelSpins += 2;
                        
                        GameManager.ShowErrorException(LanguageManager.Get("thank_you"), e, body, LanguageManager.Get("notif_bought_spins_A"));
                    }
                }
                else {
                    GameManager.ShowError(LanguageManager.Get("fail_buy_spins"), body);
                }
            });
        }
    }

    /// <summary>
    /// Same flow as BuySpinsA, with a 20-coin check and 5 spins.
    /// </summary>
    public void BuySpinsB() {
        if(user.club.pCoinsBalance < 20) {
            GameManager.ShowMessage(LanguageManager.Get("no_coins"), LanguageManager.Get("notif_no_coins_spin"), LanguageManager.Get("open_shop"), LanguageManager.Get("continue"), string.Empty,
                                    delegate { NavigationManager.LoadScene(SolmebexScenes.Shop, NavigationState.Default); });
        }
        else {
            GameManager.ShowLoading();

            // Cheeky way of getting club ids
            // Not having to call GetCurrentUser() and access the ids can prevent synchornisation issues
            string url = "minigames/wheel/pclubs/default/spins";

            HTTPCall.APIPut(url, "{\"spinsToAdd\":5}", (success, head, body) => {
                if(success) {
                    try {
                        PClub newClub = JsonUtility.FromJson<PClub>(body);
                        user.UpdateUserClub(newClub);

                        GameManager.ShowMessage(LanguageManager.Get("thank_you"), LanguageManager.Get("notif_bought_spins_B"), LanguageManager.Get("continue"));
                    }
                    catch(System.Exception e) {
                        // Parse failure adds the 5 spins locally. The coin balance is left as it
                        // was.
                        user.club.remainingWheelSpins += 5;

                        GameManager.ShowErrorException(LanguageManager.Get("thank_you"), e, body, LanguageManager.Get("notif_bought_spins_B"));
                    }
                }
                else {
                    GameManager.ShowError(LanguageManager.Get("fail_buy_spins"), body);
                }
            });
        }
    }
    #endregion

    #region Botton Checks
    /// <summary>
    /// With 0 free spins, both watch-ad buttons are disabled and both labels read "0 left".
    /// </summary>
    private void CheckFreeSpinCount() {
        bool canWatchAd = (user.club.remainingFreeSpins > 0);

        freeSpin_Portrait.interactable = freeSpin_Landscape.interactable = canWatchAd;
        freeSpinLeft_Portrait.text = freeSpinLeft_Landscape.text = user.club.remainingFreeSpins + " left";
    }
    #endregion

    void OnDestroy() {
        User.UserRefreshed -= UserRefreshed;
        // Orientation and swipe handlers are removed only while GameManager still exists. The user
        // handler is always removed.
        if(GameManager.exists) {
            OrientationManager.onOrientationChange -= Setup;
            SwipeManager.OnSwipeDetected -= Swiped;
        }
    }
}
