/*
 * Fetches leaderboard pages of up to 25 records through LeaderboardHTTPCalls. UpdateLeaderboard
 * stores the query and fetches from offset 0, replacing list; GetNextPage reuses the stored query
 * and appends. Each reply replaces the stored leaderboard, whose own-standing entry
 * MyLeaderboardRecord returns. Only the new records are passed to ListUpdated, with the reset
 * flag.
 */
using System.Collections.Generic;
using RenneVo.Tools;
using UnityEngine;

public class LeaderboardDataManager : DataManager<PLeaderboardRecord>
{
	private LeaderboardType type;
	private LeaderboardScope scope;
	private LeaderboardFacebookGlobal fbGlobal;
	private string fbToken, fbId;

	private PLeaderboard leaderboard = new PLeaderboard ();
	private const int Limit = 25;

	private LeaderboardController controller
	{
		get { return GetComponent<LeaderboardController>(); }
	}

	public void UpdateLeaderboard ( LeaderboardType type, LeaderboardScope scope, LeaderboardFacebookGlobal fbGlobal, string fbToken, string fbId ) {
		this.type = type;
		this.scope = scope;
		this.fbGlobal = fbGlobal;
		this.fbToken = fbToken;
		this.fbId = fbId;

		GetLeaderboard (true);
	}

	public override void GetNextPage ()
	{
		GetLeaderboard (false);
	}

	void GetLeaderboard (bool clearCurrent)
	{
		// The offset is the number of records already loaded; for example, after two full pages
		// list.Count is 50, so the next request asks for records from 50 with limit 25.
		LeaderboardHTTPCalls.GetLeaderboard (type, scope, fbGlobal, fbToken, fbId, clearCurrent ? 0 : list.Count, Limit, (leaderboard) => {
			if (clearCurrent) {
				list.Clear ();
			} 

			this.leaderboard = leaderboard;

			var newRecords = (leaderboard.standings);

			if (clearCurrent)
				list = newRecords;
			else
				list.AddRange (newRecords);

			// The cached leaderboard's standings then point at the combined list.
			leaderboard.standings = list;

			ListUpdated (newRecords, clearCurrent);
		}, () => {
			// On failure only an error is shown; list and the cached leaderboard keep their
			// previous contents.
			GameManager.ShowError (LanguageManager.Get ("failed_leaderboard_records"), LanguageManager.Get ("notif_fail_lb_records"));
		});
	}

	public PLeaderboardRecord MyLeaderboardRecord () {
		return leaderboard.thisPClubStanding;
	}
}
