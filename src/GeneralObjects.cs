using System;
using UnityEngine;

#region General objects

/// <summary>
/// This is used when returning things like league, team and match info where more
/// than id and name aren't needed. So far the only exception is we need the player 
/// nickname for teams but that's not really an ID
/// </summary>
[Serializable]
public class IdName
{
	public string id;
	public string name;
}

[Serializable]
public class PPic
{
	public string url;

	/// <summary>
	/// NonSerialized keeps the loaded sprite out of JSON; only the url is stored and sent.
	/// </summary>
	[NonSerialized]
	public Sprite sprite;

	public PPic() { }
}

[Serializable]
public class PRound
{
	public string id;
	public string start;
	public string end;

	public int number;

	private DateTime _endTime;

	private bool endTimeSet;

	/// <summary>
	/// Parses end on first access only after a successful parse. A failed parse leaves endTimeSet
	/// false, so it is tried again each time, and DateTime.MinValue is returned until then.
	/// </summary>
	public DateTime endTime
	{
		get
		{
			if(!endTimeSet)
			{
				endTimeSet = DateTime.TryParse(end, out _endTime);
			}
			return _endTime;
		}
	}
}

#endregion
