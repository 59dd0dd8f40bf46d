/*
 * Fills one leaderboard row from a record: rank, club and manager names, points and a profile
 * image from the record's pic; it also sets the row height to 80 in landscape or 110 in portrait.
 * The record is kept so a click opens that club's profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRecord : MonoBehaviour
{
	public Image back;
	public Text rank;
	public Text club, manager;
	public Text points;
	public ImageURL profile;

	private PLeaderboardRecord record;

	public void SetRecord (PLeaderboardRecord record, bool isLandscape) {
		this.record = record;

		// A rank of 0 or below is shown as "-".
		if (record.rank <= 0)
			rank.text = "-";
		else
			rank.text = record.rank.ToString();
		club.text = record.pClubName;
		manager.text = record.pManagerName;
		points.text = record.points.ToString();

		profile.Initialise (record.pic);

		((RectTransform)transform).sizeDelta = new Vector2 (((RectTransform)transform).sizeDelta.x, isLandscape ? 80 : 110);
	}

	public void SetMyRecord (bool isMine) {
		// Rows without a back image ignore the highlight.
		if (!back)
			return;

		back.gameObject.SetActive (isMine);
	}

    public void RecordClicked() {
        GameManager.instance.LoadUserProfile(record.pClubId);
    }
}
