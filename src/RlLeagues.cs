/*
 * League list data for JsonUtility, each league having an id, a name and an active flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//////////////////////
/// GET rlleagues

[Serializable]
public class RlLeaguesList
{
	public List<RlLeague> rlLeagues;
}

#region leagues

[Serializable]
public class RlLeague
{
	public string id;
	public string name;
	public bool isActive;
}

#endregion
