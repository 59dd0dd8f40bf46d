/*
 * News list data filled by JsonUtility, each item holding an author, title, description, publish
 * time string, link and picture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Response from GET rlnews
/// </summary>
[Serializable]
public class RlNewsList
{
	public List<RlNewsItem> rlNewsItems;
}

[Serializable]
public class RlNewsItem
{
	public string id;

	public string author;
	public string title;
	public string description;
	public string publishedAt;
	public string url;

	public PPic pic;
}
