/*
 * Shows a paged leaderboard whose query is read from UI state. The disabled Highest/Average button
 * selects the type, and two 0/1 sliders select season or round and global or Facebook friends.
 * Queries go through LeaderboardDataManager, whose onListUpdated callback, wired in Start, sends
 * returned rows to LeaderboardListChanged. Row objects under content are pooled: a reset marks all
 * of them unused, GetRecord reuses or instantiates rows, and leftovers are hidden. The player's
 * own standing is shown in a separate myRecord row.
 */
using System.Collections.Generic;
using RenneVo.Tools;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class LeaderboardController : SceneController
{
	//	Script references
	[SerializeField] private GameObject leaderboardRecordGO = null;

	[SerializeField] private GameObject myRecordGo = null;

	[SerializeField] private RectTransform content = null;

	[SerializeField] private Button highestBtn = null;
	[SerializeField] private Button averageBtn = null;

	[SerializeField] private Slider scopeSlider = null;
	[SerializeField] private Slider facebookSlider = null;
    [SerializeField] private LeaderboardRecord myRecord = null;

	[SerializeField] private Text noRecords = null;
	
	/// <summary>
	/// Used to highlight the player's own row among the returned records.
	/// </summary>
	private string userClubId;

	/// <summary>
	/// Pool of existing row objects not yet filled by the current batch.
	/// </summary>
	private List<LeaderboardRecord> unusedRecords = new List<LeaderboardRecord>();

	/// <summary>
	/// Looked up from the same GameObject on every access.
	/// </summary>
	private LeaderboardDataManager dataManager
	{
		get { return GetComponent<LeaderboardDataManager>();}
	}

	/// <summary>
	/// Highest is the default type: its button is disabled, which GetLeaderboardType reads as
	/// Highest selected.
	/// </summary>
	public void Initialise ( string userClubId ) {
        this.userClubId = userClubId;

		highestBtn.interactable = false;
		averageBtn.interactable = true;

		myRecordGo.SetActive (false);

		GetLeaderboard ();
	}

	void Start () 
	{
		dataManager.onListUpdated = LeaderboardListChanged;
	}

	void GetLeaderboard ()
	{
		GameManager.ShowLoading ();

		// Sent only when the user is signed in with Facebook; otherwise null goes to the data
		// manager.
		string facebookToken = null;

		if (user.IsUsingFacebook)
			facebookToken = AccessToken.CurrentAccessToken.TokenString;

		dataManager.UpdateLeaderboard (GetLeaderboardType (), GetLeaderboardScope (), GetFacebookOrGlobal (), facebookToken, user.club.facebookId);
	}

	/// <summary>
	/// resetList is true for a new query and false for an appended page, which keeps the rows
	/// already shown.
	/// </summary>
	void LeaderboardListChanged (List<PLeaderboardRecord> records, bool resetList) {
		if (resetList)
			MarkToHide ();

		bool isLandscape = OrientationManager.IsLandscape ();

		foreach( var recordTemp in records ) {
			PLeaderboardRecord record = recordTemp;
			// GetRecord moves each row to the end, so rows appear in the order of records.
			LeaderboardRecord recordItem = GetRecord();
			recordItem.SetRecord(record, isLandscape);

			recordItem.SetMyRecord( recordTemp.pClubId == userClubId );
		}

		myRecordGo.SetActive (true);

		PLeaderboardRecord myRecord = dataManager.MyLeaderboardRecord ();
		// When the server returns no name for the player's standing, the club's own data fills it;
		// the club id is always replaced so clicking the row opens the player's profile.
		if (string.IsNullOrEmpty (myRecord.pClubName)) {
			myRecord.pClubName = user.club.name;
			myRecord.pManagerName = user.club.pManagerName;
			myRecord.pic = user.club.pic;
		}
		myRecord.pClubId = user.club.identityId;
        this.myRecord.SetRecord (myRecord, isLandscape);

		// Scrolling to the top and the empty message apply only to a fresh query; an empty
		// appended page leaves them unchanged.
		if (resetList) {
			content.anchoredPosition = Vector2.zero;

			if (records == null || records.Count == 0) {
				noRecords.gameObject.SetActive (true);

				if (GetFacebookOrGlobal () == LeaderboardFacebookGlobal.Facebook)
					noRecords.text = LanguageManager.Get ("no_lead_available_fb");
				else
					noRecords.text = LanguageManager.Get ("no_lead_available");
			} else {
				noRecords.gameObject.SetActive (false);
			}
		}

		// After a reset, rows not reused by this batch are hidden; the same leftovers stay in the
		// pool and are reused first by later pages.
		HideUnusedRecords ();

		GameManager.CloseLoading ();
	}

	/// <summary>
	/// Takes every child of content, visible or not; for example, with 25 rows and a reset
	/// returning 10 records, 10 are reused and 15 are hidden.
	/// </summary>
	void MarkToHide () {
		unusedRecords.Clear ();
		foreach (Transform tempTransform in content)
			unusedRecords.Add (tempTransform.GetComponent<LeaderboardRecord>());
	}

	void HideUnusedRecords () {
		unusedRecords.ForEach ((temp) => {if( temp != null )temp.gameObject.SetActive (false);});
	}

	/// <summary>
	/// Reuses the front of the pool and reactivates it, or instantiates a new row under content
	/// when the pool is empty.
	/// </summary>
	LeaderboardRecord GetRecord () {
		LeaderboardRecord record = null;

		if (unusedRecords.Count > 0) {
			record = unusedRecords [0];
			record.gameObject.SetActive (true);
			unusedRecords.RemoveAt (0);
		} else {
			record = Instantiate (leaderboardRecordGO, content).GetComponent<LeaderboardRecord> ();
		}

		record.transform.SetAsLastSibling ();
		return record;
	}

	public void ShowHighest ()
	{
		highestBtn.interactable = false;
		averageBtn.interactable = true;

		GetLeaderboard ();
	}

	public void ShowAverage ()
	{
		highestBtn.interactable = true;
		averageBtn.interactable = false;

		GetLeaderboard ();
	}

	public void ScopeValueChanged ( float val ) {
		GetLeaderboard ();
		MasterSoundController.instance.PlayClick ();
	}

	/// <summary>
	/// Flips the value between 0 and 1: |0 − 1| = 1 and |1 − 1| = 0.
	/// </summary>
	public void ScopeSliderClicked () {
		if (scopeSlider.interactable)
			scopeSlider.value = Mathf.Abs (scopeSlider.value - 1);
	}

	/// <summary>
	/// A value of 1 means Facebook friends: the slider is locked while the friends permission is
	/// requested, and any result but success sets it back to global (0).
	/// </summary>
	public void FacebookGlobalValueChanged ( float val ) {
		if (val == 1) {
			facebookSlider.interactable = false;
			GameManager.ShowLoadingWithoutSafety ();

			FacebookPermissions.CheckPermission (FacebookPermissions.Permission.UserFriends, (returned) => {
				switch (returned) {
				case "success":
					GetLeaderboard ();
					break;
				case "not_granted":
				case "failed_FB":
					facebookSlider.value = 0;
					GameManager.ShowError(LanguageManager.Get("failed_fb_friendlist"), "");
					break;
				case "cancelled":
				case "connection_fail":
					facebookSlider.value = 0;
					break;
				default:
					facebookSlider.value = 0;
					Debug.LogError ("Facebook permission result unexpected: " + returned);
					GameManager.CloseLoading ();
					break;
				}

				facebookSlider.interactable = true;
			});
		} else {
			GetLeaderboard ();
		}

		MasterSoundController.instance.PlayClick ();
	}

	public void FacebookGlobalSliderClicked () {
		if (facebookSlider.interactable)
			facebookSlider.value = Mathf.Abs (facebookSlider.value - 1);
	}

	public void ShareFacebook () {
		PLeaderboardRecord record = dataManager.MyLeaderboardRecord ();

		FacebookShare.instance.StartShare (FacebookShare.Reasons.Leaderboard, record.rank, GetLeaderboardType().ToString(), GetLeaderboardScope().ToString(), GetFacebookOrGlobal().ToString());
	}

	/// <summary>
	/// The disabled button is the selected one, so an interactable Highest button means Average is
	/// shown.
	/// </summary>
	LeaderboardType GetLeaderboardType () {
		return highestBtn.interactable ? LeaderboardType.Average : LeaderboardType.Highest;
	}

	LeaderboardScope GetLeaderboardScope () {
		// 0 means season; any other value means round.
		return scopeSlider.value == 0 ? LeaderboardScope.Season : LeaderboardScope.Round;
	}

	LeaderboardFacebookGlobal GetFacebookOrGlobal () {
		return facebookSlider.value == 0 ? LeaderboardFacebookGlobal.Global : LeaderboardFacebookGlobal.Facebook;
	}
}
