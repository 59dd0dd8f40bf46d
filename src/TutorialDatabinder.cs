/*
 * Tutorial progress records: a scene and navigation state pair with a pre-setup flag, a subclass
 * adding the canvas item to show, and a completed list with a skip-all flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialScreenDictSerializable
{
	public SolmebexScenes scene;
	public NavigationState state;
	
	public bool isPreSetup;
	
	public TutorialScreenDictSerializable(SolmebexScenes scene, NavigationState state, bool isPreSetup)
	{
		this.scene = scene;
		this.state = state;
		this.isPreSetup = isPreSetup;
	}
}

[Serializable]
public class TutorialScreenDict : TutorialScreenDictSerializable
{
	public TutorialCanvasItem canvasItem;

	public TutorialScreenDict(SolmebexScenes scene, NavigationState state, bool isPreSetup, TutorialCanvasItem canvasItem)
		: base(scene, state, isPreSetup)
	{
		this.scene = scene;
		this.state = state;
		this.canvasItem = canvasItem;
	}
}

[Serializable]
public class CompletedTutorials
{
	public bool skippedAll;
	/// <summary>
	/// Entries are declared as the base type, so when Unity serializes this list it writes only
	/// scene, state and isPreSetup, never a canvasItem.
	/// </summary>
	public List<TutorialScreenDictSerializable> list = new List<TutorialScreenDictSerializable>();

	public CompletedTutorials()
	{
		skippedAll = false;
		list = new List<TutorialScreenDictSerializable>();
	}
}
