/*
 * Turns the recipient ids from an app request result into the invite list sent to the backend API.
 * Subclasses expose the recipients either as one comma-separated string or as an array, and
 * GetFacebookInvitesClass wraps each non-empty id in an FBInviteClass.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// JSON Classes for Sending Invites to Backend API

[Serializable]
public abstract class FBAppRequestResult
{
    public string request;
    public string callback_id;
    public abstract string[] toAsArray();

    public FBInvitesAll GetFacebookInvitesClass()
    {
        FBInvitesAll res = new FBInvitesAll();
        res.invites = new List<FBInviteClass>();
        var ret = toAsArray();
        if (ret != null)
        {
            foreach (var ss in ret)
            {
                // Empty ids are skipped, e.g. "a,,b" splits into three entries but gives two
                // invites.
                if (!string.IsNullOrEmpty(ss))
                {
                    res.invites.Add(new FBInviteClass(ss));
                }
            }
        }
        return res;
    }
}

[Serializable]
public class FBAppRequestResult_CommaDelimited : FBAppRequestResult
{
    public string to;
    private string[] _to;

    public override string[] toAsArray()
    {
        // The split is cached on the first call, so later changes to to are not seen; a null or
        // empty to gives null and so no invites.
        if (_to == null)
        {
            _to = string.IsNullOrEmpty(to) ? null : to.Split(',');
        }
        return _to;
    }
}

[Serializable]
public class FBAppRequestResult_StringArray : FBAppRequestResult
{
    public string[] to;

    public override string[] toAsArray()
    {
        return to;
    }
}

[Serializable]
public class FBInviteClass
{
    public FBInviteClass(string socialId) { this.socialId = socialId; }
    public string socialId;
    public int socialProvider = 1;
}

[Serializable]
public class FBInvitesAll
{
    public List<FBInviteClass> invites;
}
