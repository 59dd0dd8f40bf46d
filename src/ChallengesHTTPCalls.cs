/*
 * Wraps the server's challenge, challenger and winnings endpoints as static methods. Each method
 * builds a query string or JSON body, sends it through HTTPCall.APIGet or APIPut, and in the
 * response callback parses the body with JsonUtility into the matching response type. Results go
 * back through the caller's onSuccess delegate. Failures go either to an onFail delegate or, for
 * methods without one, straight to GameManager's error popups. Only GetChallenges and GetChallenge
 * retry, by calling themselves again with a raised tries counter, and several failure paths first
 * send an analytics event built from the error code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no fields; every method is static and shares nothing but HTTPCall, GameManager and the
/// analytics controller.
/// </summary>
public class ChallengesHTTPCalls
{
	#region Challenges

	/// <summary>
	/// Return this clubs most recent challenges
	/// </summary>
	/// <param name="clubId">Club identifier.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="limit">Limit.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onFail">On fail.</param>
	public static void GetCurrentChallenges(string clubId, int offset, int limit, System.Action<PChallengeList> onSuccess, System.Action<string> onFail)
	{
		// Asks the server to expand the club and profile objects and to add the manager name, club
		// name and counter-challenge countdown; only current challenges request the countdown.
		string _params = "expand=pClubs,profile&fields=pManagerName,pClubName,timeRemainingForCounterChallenge";

		GetChallenges(clubId, offset, limit, "current", _params, onSuccess, onFail);
	}

	/// <summary>
	/// Return this clubs previous months challenges
	/// </summary>
	/// <param name="clubId">Club identifier.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="limit">Limit.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onFail">On fail.</param>
	public static void GetPreviousChallenges(string clubId, int offset, int limit, System.Action<PChallengeList> onSuccess, System.Action<string> onFail)
	{
		// Same expansion as for current challenges, but without the countdown field.
		string _params = "expand=pClubs,profile&fields=pManagerName,pClubName";

		GetChallenges(clubId, offset, limit, "previous", _params, onSuccess, onFail);
	}

	/// <summary>
	/// Return all this clubs challenges
	/// </summary>
	/// <param name="clubId">Club identifier.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="limit">Limit.</param>
	/// <param name="roundFilter">Should be "current", "previous" or round ID.</param>
	/// <param name="_params">_params</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onFail">On fail.</param>
	/// <param name="tries">Tries.</param>
	private static void GetChallenges(string clubId, int offset, int limit, string roundFilter, string _params, System.Action<PChallengeList> onSuccess, System.Action<string> onFail, int tries = 0)
	{
		// Doubled braces are string.Format escapes, so with clubId "c1", roundFilter "current",
		// offset 0 and limit 10 the body is {"filter":{"pClubId": "c1","pRoundId": "current"},
		// "paging":{"offset":0, "limit":10 } }.
		string jsonString = string.Format("{{\"filter\":{{\"pClubId\": \"{0}\",\"pRoundId\": \"{1}\"}}, \"paging\":{{\"offset\":{2}, \"limit\":{3} }} }}", clubId, roundFilter, offset, limit);

		// The search is a PUT with the filter in the body and the expansion options in the query
		// string.
		HTTPCall.APIPut("pchallenges/search?" + _params, jsonString, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					Debug.Log(roundFilter + ": " + body);
					PChallengeList response = JsonUtility.FromJson<PChallengeList>(body);
					onSuccess(response);
				}
				catch(Exception e)
				{
					Debug.LogError(e.ToString());
					Debug.LogError("Try " + tries + ": " + body);
					// A body that fails to parse is retried once: tries goes from 0 to 1, the
					// loading indicator shows and the call repeats, and a second failure sends
					// "timeout" to onFail instead of the body. The counter is shared with the
					// HTTP-error path, so a chain that already retried there goes straight to
					// "timeout" here.
					if(tries < 1)
					{
						tries++;
						// The loading indicator is shown on the first retry only, never on later
						// ones.
						if(tries == 1)
							GameManager.ShowLoadingMore();
						GetChallenges(clubId, offset, limit, roundFilter, _params, onSuccess, onFail, tries);
					}
					else
						onFail?.Invoke("timeout");
				}
			}
			else
			{
				ErrorResponse error = null;
				// The error body is parsed on its own, so a malformed body is only logged and
				// leaves error null, which falls through to onFail.
				try
				{
					error = JsonUtility.FromJson<ErrorResponse>(body);
				}
				catch(Exception e)
				{
					Debug.LogError("Error Parsing Body\n" + e.ToString());
				}

				// Only error code 40100000 is retried, up to two times: tries goes 0 to 1 to 2,
				// and a third failure with that code, or any other failure, hands the raw body to
				// onFail.
				if(error != null && error.errorCode == 40100000 && tries < 2)
				{
					tries++;
					if(tries == 1)
						GameManager.ShowLoadingMore();

					Debug.LogError("Try " + tries + ": " + body);
					GetChallenges(clubId, offset, limit, roundFilter, _params, onSuccess, onFail, tries);
				}
				else
				{		
					Debug.LogError("Failed to get challenges.\n" + body);
					onFail?.Invoke(body);
				}
			}
		});
	}

	/// <summary>
	/// Return info about the specific challenge
	/// </summary>
	/// <param name="challengeId">Challenge identifier.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onFail">On fail.</param>
	/// <param name="tries">Tries.</param>
	public static void GetChallenge(string challengeId, System.Action<PChallenge> onSuccess, System.Action<string> onFail, int tries = 0)
	{
		// The expansion options go in the separate query argument here, unlike GetClub, which puts
		// them in the path.
		HTTPCall.APIGet("pchallenges/" + challengeId, "expand=pClubs,pTeams,pPoints", (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					Debug.Log("CHALLENGE:\n" + body);
					PChallenge response = JsonUtility.FromJson<PChallenge>(body);
					onSuccess(response);
				}
				catch(Exception)
				{
					Debug.LogError("Try " + tries + ": " + body);
					// Same single retry on a parse failure as GetChallenges, ending in
					// onFail("timeout"); an HTTP failure is not retried and passes the body
					// straight to onFail.
					if(tries < 1)
					{
						tries++;
						if(tries == 1)
							GameManager.ShowLoadingMore();
						GetChallenge(challengeId, onSuccess, onFail, tries);
					}
					else
						onFail?.Invoke("timeout");
				}
			}
			else
				onFail?.Invoke(body);
		});
	}

	/// <summary>
	/// Create a new Challenge
	/// </summary>
	/// <param name="clubId">Club identifier of challenger.</param>
	/// <param name="onSuccess">On success.</param>
	public static void CreateChallenge(string clubId, System.Action<PChallenge> onSuccess)
	{
		// The request body is a serialized PChallengeRequest built from the challenger's club id.
		string jsonString = JsonUtility.ToJson(new PChallengeRequest(clubId));

		HTTPCall.APIPut("pchallenges", jsonString, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					PChallenge response = JsonUtility.FromJson<PChallenge>(body);
					onSuccess(response);
				} 
				catch(Exception)
				{
					// A successful response whose body does not parse still calls onSuccess, with
					// null, so callers must check for null.
					onSuccess(null);
				}
			}
			else
			{
				try
				{
					// Any exception while parsing the error or reading the user's club balances is
					// caught and only logged, so the popup below is always shown. There is no
					// failure callback: on an HTTP error onSuccess is never called.
					ErrorResponse responseError = JsonUtility.FromJson<ErrorResponse>(body);
                    
					Dictionary<string, string> eventParameters = new Dictionary<string, string>();

					eventParameters.Add("coinsBalance", (GameManager.instance.user.club.pCoinsBalance).ToString());
					eventParameters.Add("dollarsBalance", (GameManager.instance.user.club.pFinancialBalance).ToString());
					eventParameters.Add("challengesRemaining", (GameManager.instance.user.club.remainingChallenges).ToString());
					eventParameters.Add("errorCode", (responseError.errorCode).ToString());

					//Send Firebase log
					FirebaseAnalyticsController.FirebaseLogEvent("startChallengeError", eventParameters);
				} 
				catch
				{
					Debug.LogError("Firebase Error: Failed to send startChallengeError");
				}
                
				GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_create_challenges"), body);
			}
		});
	}

	/// <summary>
	/// Counter a challenge.
	/// </summary>
	/// <param name="challendeId">ID of challenge to counter.</param>
	/// <param name="onSuccess">On success.</param>
	public static void CounterChallenge(string challendeId, System.Action<PChallenge> onSuccess)
	{
		// A counter sends an empty body; the challenge id in the path is the only input.
		HTTPCall.APIPut("pchallenges/" + challendeId + "/counterchallenges", string.Empty, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					PChallenge response = JsonUtility.FromJson<PChallenge>(body);
					onSuccess(response);
				} 
				catch(Exception)
				{
					// As in CreateChallenge, a body that does not parse reaches onSuccess as null.
					onSuccess(null);
				}
			}
			else
			{
				try
				{
					// Same analytics-then-popup handling as CreateChallenge, under the
					// counterChallengeError event and the fail_counter text.
					ErrorResponse responseError = JsonUtility.FromJson<ErrorResponse>(body);
                    
					Dictionary<string, string> eventParameters = new Dictionary<string, string>();

					eventParameters.Add("coinsBalance", (GameManager.instance.user.club.pCoinsBalance).ToString());
					eventParameters.Add("dollarsBalance", (GameManager.instance.user.club.pFinancialBalance).ToString());
					eventParameters.Add("challengesRemaining", (GameManager.instance.user.club.remainingChallenges).ToString());
					eventParameters.Add("errorCode", (responseError.errorCode).ToString());

					//Send Firebase log
					FirebaseAnalyticsController.FirebaseLogEvent("counterChallengeError", eventParameters);
				} 
				catch
				{
					Debug.LogError("Firebase Error: Failed to send counterChallengeError");
				}
                
				GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_counter"), body);
			}
		});
	}

	/// <summary>
	/// When the challenger finilises their subs this is the call that sends them to the opponents device
	/// </summary>
	/// <param name="challengeId"></param>
	/// <param name="subs"></param>
	/// <param name="onSuccess"></param>
	public static void MakeSubstitutions(string challengeId, List<PSub> subs, System.Action<PChallenge> onSuccess)
	{
		// JsonUtility cannot serialize a bare List at the top level, so the subs are wrapped in
		// PSubList, and the JSON key is its field name, challengeSubstitutions.
		string jsonString = JsonUtility.ToJson(new PSubList(subs));
		Debug.Log(jsonString);

		// No club or team id is passed: both path segments are the literal "default".
		HTTPCall.APIPut("pchallenges/" + challengeId + "/pclubs/default/pteams/default/substitutions", jsonString, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					PChallenge response = JsonUtility.FromJson<PChallenge>(body);
					onSuccess(response);
				}
				catch(Exception e)
				{
					// A parse failure shows an error popup and does not call onSuccess.
					GameManager.ShowErrorException(RenneVo.Tools.LanguageManager.Get("fail_finalise_sub"), e, body, "defaultErrorMessage");
				}
			}
			else
			{
				GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_sub"), body);
			}
		});
	}

	#endregion

	#region Challengers

	/// <summary>
	/// Get random clubs to challenge
	/// </summary>
	/// <param name="onSuccess">On success.</param>
	public static void RandomChallengers(System.Action<List<PChallenger>> onSuccess)
	{
		// The query asks for at most 25 clubs, and onSuccess receives only the randomPClubs list
		// from the wrapper.
		HTTPCall.APIPut("pchallenges/randomizer?maximum=25", string.Empty, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					Debug.Log("CHALLENGERS:\n" + body);
					PChallengersRnd response = JsonUtility.FromJson<PChallengersRnd>(body);
					onSuccess(response.randomPClubs);
				}
				catch(Exception e)
				{
					GameManager.ShowErrorException(RenneVo.Tools.LanguageManager.Get("fail_random_search"), e, body, "defaultErrorMessage");
				}
			}
			else
			{
				GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_random_search"), body);
			}
		});
	}

	/// <summary>
	/// Get clubs that this user's facebook friends are managing
	/// </summary>
	/// <param name="fbToken">FB token.</param>
	/// <param name="fbId">FB identifier.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="limit">Limit.</param>
	/// <param name="onSuccess">On success.</param>
	public static void GetFacebookFriends(string fbToken, string fbId, int offset, int limit, System.Action<List<PChallenger>> onSuccess)
	{
		// The Facebook token and id go in the body together with paging, hand-built in the same
		// way as the challenge search.
		string jsonString = string.Format("{{\"facebookToken\": \"{0}\",\"facebookId\": \"{1}\",\"paging\": {{\"offset\": {2},\"limit\": {3} }} }}", fbToken, fbId, offset, limit);

		HTTPCall.APIPut("pchallenges/facebook/search", jsonString, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					Debug.Log("FB Friends:\n" + body);
					PChallengersFB response = JsonUtility.FromJson<PChallengersFB>(body);
					onSuccess(response.facebookFriends);
				}
				catch(Exception e)
				{
					GameManager.ShowErrorException(RenneVo.Tools.LanguageManager.Get("fail_get_fb_friends"), e, body, "defaultErrorMessage");
				}
			}
			else
			{
				GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_get_fb_friends"), body);
			}
		});
	}

	/// <summary>
	/// Search for a teams manager by team name
	/// </summary>
	/// <param name="query">Query.</param>
	/// <param name="onSuccess">On success.</param>
	public static void SearchClubs(string query, System.Action<List<PChallenger>> onSuccess)
	{
		// The query is percent-encoded, so spaces, '&' or '+' in a club name or email stay part of it.
		HTTPCall.APIGet("pclubs/search", "query=" + HTTPCall.UriEncode(query, true), (bool success, Dictionary<string, string> headers, string body) =>
		{
			// Only the wrapper's pClubs list reaches onSuccess; parse and HTTP failures both show
			// the fail_search popup.
			if(success)
			{
				try
				{
					Debug.Log("SEARCH:\n" + body);
					PChallengersSrch response = JsonUtility.FromJson<PChallengersSrch>(body);
					onSuccess(response.pClubs);
				}
				catch(Exception e)
				{
					GameManager.ShowErrorException(RenneVo.Tools.LanguageManager.Get("fail_search"), e, body, "defaultErrorMessage");
				}
			}
			else
			{
				GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_search"), body);
			}
		});
	}

	/// <summary>
	/// Get the club and its team detail for a challenger
	/// </summary>
	/// <param name="clubId">Club identifier.</param>
	/// <param name="onSuccess">On success.</param>
	public static void GetClub(string clubId, System.Action<PClub> onSuccess)
	{
		// Here the expand option is part of the path, and the separate query argument is empty.
		HTTPCall.APIGet("pclubs/" + clubId + "?expand=pTeams", string.Empty, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					Debug.Log("GetClub: " + body);
					PClub response = JsonUtility.FromJson<PClub>(body);
                    
					// A club that parses but fails IsValid shows the NoIdentity error and never
					// reaches onSuccess.
					if(response.IsValid)
						onSuccess(response);
					else
						GameManager.ShowErrorException(RenneVo.Tools.LanguageManager.Get("fail_get_club"), null, body, "NoIdentity");
				}
				catch(Exception e)
				{
					GameManager.ShowErrorException(RenneVo.Tools.LanguageManager.Get("fail_get_club"), e, body, "defaultErrorMessage");
				}
			}
			else
			{
				GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_get_club"), body);
			}
		});
	}

	#endregion

	#region Winnings

	public static void GetWinnings(string challengeId, System.Action<PWinningsList> onSuccess, System.Action<string> onFail)
	{
		// The round filter is fixed to "previous" and only the challenge id varies, so "ch1" gives
		// {"filter":{"pRoundId": "previous", "challengeId":"ch1"} }.
		string jsonString = string.Format("{{\"filter\":{{\"pRoundId\": \"previous\", \"challengeId\":\"{0}\"}} }}", challengeId);

		HTTPCall.APIPut("pwinnings/search", jsonString, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					PWinningsList response = JsonUtility.FromJson<PWinningsList>(body);
					onSuccess(response);
				}
				catch(Exception e)
				{
					Debug.LogError(e);
					Debug.LogError("Unable to parse Winnings body:\n" + body);
					// onFail gets an empty string on a parse failure and the raw body on an HTTP
					// failure, so callers can tell the two apart.
					onFail(string.Empty);
				}
			}
			else
			{
				onFail(body);
			}
		});
	}

	/// <summary>
	/// challengeId and winningsAmount are not sent to the server; they only fill the analytics
	/// events.
	/// </summary>
	public static void ClaimWinnings(string winningsId, bool addExtra, string challengeId, int winningsAmount, System.Action<PWinningsList> onSuccess)
	{
        
		Debug.Log("addExtra is: " + addExtra);
		// bool.ToString gives "True" or "False", which are not JSON literals, hence ToLower.
		// addExtra true with id "w1" gives {"pWinningsId": "w1","addExtraBonus": true}.
		string jsonString = string.Format("{{\"pWinningsId\": \"{0}\",\"addExtraBonus\": {1}}}", winningsId, addExtra.ToString().ToLower());

		Debug.Log(jsonString);
		HTTPCall.APIPut("pwinnings/claims", jsonString, (bool success, Dictionary<string, string> headers, string body) =>
		{
			if(success)
			{
				try
				{
					PWinningsList response = JsonUtility.FromJson<PWinningsList>(body);
                    
					Debug.Log("2. addExtra is: " + addExtra);
					// The event is sent before onSuccess inside the same try, so an exception
					// while logging skips onSuccess and shows the fail_claim_win popup instead.
					if(addExtra)
					{
						FirebaseAnalyticsController.FirebaseLogEvent("claimExtraAdvert", new Dictionary<string, string> {
							{ "challengeId", challengeId },
							{ "amountClaimed", winningsAmount.ToString() }
						});
					}
					else
					{
						FirebaseAnalyticsController.FirebaseLogEvent("claimWinnings", new Dictionary<string, string> {
							{ "challengeId", challengeId },
							{ "amountClaimed", winningsAmount.ToString() }
						});
					}
					onSuccess(response);
				}
				catch(Exception e)
				{
					GameManager.ShowErrorException(RenneVo.Tools.LanguageManager.Get("fail_claim_win"), e, body, "defaultErrorMessage");
				}
			}
			else
			{
				Debug.Log("3. addExtra is: " + addExtra);
				// Failure events mirror the success ones with errorCode added; an exception while
				// building them is only logged, and the popup below still shows.
				if(addExtra)
				{
					try
					{
						ErrorResponse responseError = JsonUtility.FromJson<ErrorResponse>(body);

						FirebaseAnalyticsController.FirebaseLogEvent("claimExtraAdvertError", new Dictionary<string, string> {
							{ "challengeId", challengeId },
							{ "amountClaimed", winningsAmount.ToString() },
							{ "errorCode", responseError.errorCode.ToString() }
						});
					} 
					catch
					{
						Debug.LogError("Firebase Error: Failed to send claimExtraAdvertError");
					}
				} 
				else
				{
					try
					{
						ErrorResponse responseError = JsonUtility.FromJson<ErrorResponse>(body);

						FirebaseAnalyticsController.FirebaseLogEvent("claimWinningsError", new Dictionary<string, string> {
							{ "challengeId", challengeId },
							{ "amountClaimed", winningsAmount.ToString() },
							{ "errorCode", responseError.errorCode.ToString() }
						});
					} 
					catch
					{
						Debug.LogError("Firebase Error: Failed to send claimWinningsError");
					}
				}
                
				GameManager.ShowError(RenneVo.Tools.LanguageManager.Get("fail_claim_win"), body);
			}
		});
	}



	#endregion
}
