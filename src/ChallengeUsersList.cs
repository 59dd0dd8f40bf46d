/*
 * Builds the opponent list by reusing child rows. SetupList hides every active child and queues it
 * for reuse, then fills one row per challenger whose club name differs from the user's, taking
 * queued rows before creating new ones. A clicked row is stored as selectedClub and passed to
 * onClickOpponent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeUsersList : MonoBehaviour
{
    public GameObject userItemGO;
    public Action<PChallenger> onClickOpponent;
    [HideInInspector]
    public PChallenger selectedClub;

    private List<Transform> unusedItems = new List<Transform>();

    public void SetupList(PClub myClub, List<PChallenger> usersList)
    {
        foreach (Transform child in transform)
        {
            if(child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(false);
                unusedItems.Add(child);
            }
        }

        int z = 0;
        // Example: five challengers, one of them the user's own club, produce four rows. z counts
        // those rows, but GetUserItem ignores the index.
        foreach (PChallenger temp in usersList)
        {
            if(temp.pClubName != myClub.name)
            {
                ChallengeUserItem item = GetUserItem(z);
                item.SetUserItem(temp, UserClicked);
                z++;
            }
        }
    }

    private void UserClicked(PChallenger club)
    {
        selectedClub = club;
        if (onClickOpponent != null)
            onClickOpponent(club);
    }

    private ChallengeUserItem GetUserItem(int index)
    {
        // Any inactive queued row will do; it leaves the queue once reused, so it cannot be picked
        // twice.
        Transform unused = unusedItems.Find(temp => !temp.gameObject.activeSelf);
        ChallengeUserItem item = null;

        if (unused)
        {
            item = unused.GetComponent<ChallengeUserItem>();
            item.gameObject.SetActive(true);
            unusedItems.Remove(unused);
        }
        else
        { 
            item = Instantiate(userItemGO).GetComponent<ChallengeUserItem>();
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            item.transform.SetParent(transform, false);
        }

        return item;
    }
}
