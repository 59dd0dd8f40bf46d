/*
 * Searches clubs by the entered email and passes the resulting list to onSearchResults. An empty
 * field does nothing.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeEmailSearch : MonoBehaviour
{
    public TMP_InputField email;
    public Action<List<PChallenger>> onSearchResults;

    public void Search()
    {
        if(!string.IsNullOrEmpty(email.text))
        {
            // Loading is not closed here; ChallengeFinder closes it after the list is built.
            GameManager.ShowLoading();

            ChallengesHTTPCalls.SearchClubs(email.text, results =>
            {
                if (onSearchResults != null)
                    onSearchResults(results);
            });
        }

    }
}
