using System;
using UnityEngine;

[Serializable]
public class FBData
{
    public string name;
    public string id;
}

[Serializable]
public class FBDataArray {
    public FBData[] data;
}

/// <summary>
/// API picks up an object of this type for authentication
/// </summary>
[Serializable]
public class FBID {
	/// <summary>
	/// Fields default to empty strings so none is null when serialized.
	/// </summary>
	public string name = string.Empty;
	public string email = string.Empty;
	public string id = string.Empty;
}
