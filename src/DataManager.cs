/*
 * Holds a list of T for subclasses that fill it through GetNextPage; every User.UserRefreshed
 * event re-sends the current list to onListUpdated with reset set to true.
 */
using System.Collections.Generic;
using UnityEngine;
using RenneVo.Tools;
using System;

public abstract class DataManager<T> : MonoBehaviour {

	public Action<List<T>, bool> onListUpdated;

	protected List<T> list = new List<T> ();

    public abstract void GetNextPage ();

    void Start()
    {
        User.UserRefreshed += UserRefreshed;
    }

    void OnDestroy()
    {
        User.UserRefreshed -= UserRefreshed;
    }

    public void ListUpdated(List<T> list, bool reset)
    {
        // Needs a listener on onListUpdated, since it is invoked without a null check.
        onListUpdated(list, reset);
    }

    protected void UserRefreshed (PClub club)
    {
        ListUpdated (list, true);
    }

    public int GetListCount ()
    {
        return list.Count;
    }
}
