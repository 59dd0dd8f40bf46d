/*
 * Runs a persistent singleton that shows one tutorial overlay per screen, chosen by the current
 * navigation item's scene and state and by whether club setup is finished. On each navigation
 * change it shows the matching tutorial, unless that screen is recorded as completed or all
 * tutorials were skipped. Show instantiates the overlay prefab under tutorialCanvas, blocks game
 * input, fades the tint in and raises onShowTutorial. Completions and the skip-all flag live in a
 * CompletedTutorials record that is loaded in Start and saved through Serializer after each
 * change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour{

	public static event Action onShowTutorial;
	public static event Action onHideTutorial;

	private static TutorialManager _instance;
	public static TutorialManager instance{
		get{
			if(_instance == null){
				// A scene instance is used first, and the "HelpAndTutorial" resource is
				// instantiated only when none exists; Instantiate runs that object's Awake at
				// once, which registers it and marks it DontDestroyOnLoad.
				_instance = FindObjectOfType<TutorialManager>();
				if(_instance == null){
					_instance = (Instantiate(Resources.Load("HelpAndTutorial") as GameObject)).GetComponent<TutorialManager>();
				}
			}
			return _instance;
		}
	}

	[SerializeField]
	private Canvas tutorialCanvas;

	public TutorialTintFade tint;

	[SerializeField]
	private List<TutorialScreenDict> tutorials = new List<TutorialScreenDict>();
	private TutorialScreenDict currentTutorial;
	private CompletedTutorials completedTutorials;

	/// <summary>
	/// True while there is no user or club, or club setup is unfinished; tutorials before and after
	/// setup are looked up and recorded separately.
	/// </summary>
	private bool isPreSetup{
		get{
			return (GameManager.instance.user == null
				|| GameManager.instance.user.club == null
				|| !GameManager.instance.user.club.isSetupFinished);
		}
	}

	private void Awake(){
		// A duplicate destroys its own object and stops there, leaving the shared tint and input
		// state alone.
		if (!_instance) {
			_instance = this;
			DontDestroyOnLoad (gameObject);
		}else if(_instance != this){
			Destroy(this.gameObject);
			return;
		}
		// Starts hidden: with no overlay yet, this re-enables input, fades the tint out and raises
		// onHideTutorial.
		Show(false);
	}

	private void Start () {
		// completedTutorials stays null until this runs, and IsCompleted reads it without a check.
		LoadCompletedTutorials ();
		NavigationManager.onCurrentNavChanged += CurrentNavChanged;
	}

	private void OnDestroy(){
		if (GameManager.exists) {
			NavigationManager.onCurrentNavChanged -= CurrentNavChanged;
		}
	}

	private void CurrentNavChanged(NavigationItem navItem){
		// This path only opens tutorials; moving to a screen that has none, or whose tutorial is
		// completed, leaves any shown overlay as it is.
		if (navItem != null && navItem.set && !IsCompleted (navItem.scene, navItem.state, isPreSetup)) {
			Show ();
		}
	}

	public void Show(){
		NavigationItem navItem = NavigationManager.CurrentNavItem ();
		if(navItem == null || !navItem.set){
			Debug.LogWarning ("Showing Tutorial and Current Nav Item is not set");
			Hide();
		}else if (currentTutorial != null && currentTutorial.canvasItem != null && currentTutorial.scene == navItem.scene && currentTutorial.state == navItem.state && currentTutorial.isPreSetup == isPreSetup){
			Show (true);
		}else{
			TutorialScreenDict tut = GetTutorial (navItem);
			if (tut == null) {
				Debug.LogWarningFormat ("No Tutorial found for Scene: {0} - State:{1}", navItem.scene, navItem.state);
				// Any current overlay is hidden but kept, so a later return to its screen reuses
				// it through the branch above.
				if (currentTutorial != null) {
					Hide ();
				}
				return;
			}
			if(currentTutorial != null && currentTutorial.canvasItem != null){
				Destroy(currentTutorial.canvasItem.gameObject);
				currentTutorial = null;
			}
			// The list holds prefabs; the copy made here is tracked in currentTutorial and
			// destroyed when another tutorial replaces it or on skip-all.
			TutorialCanvasItem itemPrefab = Instantiate(tut.canvasItem, tutorialCanvas.transform);
			itemPrefab.onClose = CloseTutorial;
			currentTutorial = new TutorialScreenDict (tut.scene, tut.state, tut.isPreSetup, itemPrefab);
			Show (true);
		}
	}

	public void Hide(){
		Show (false);
	}

	private void Show(bool show){
		if(currentTutorial != null && currentTutorial.canvasItem != null){
			// Input is blocked exactly while an overlay is shown; with no overlay, input is always
			// re-enabled.
			GameManager.AllowInput(!show);
			if (show) {
				currentTutorial.canvasItem.Restart ();
				currentTutorial.canvasItem.Show (true);
				tint.FadeIn ();
				if (onShowTutorial != null) {
					onShowTutorial.Invoke ();
				}
			} else {
				currentTutorial.canvasItem.Show (false);
				tint.FadeOut ();
				if (onHideTutorial != null) {
					onHideTutorial.Invoke ();
				}
			}
		}else{
			GameManager.AllowInput(true);
			tint.FadeOut ();
			if (onHideTutorial != null) {
				onHideTutorial.Invoke ();
			}
		}
	}

	public bool IsCompleted(SolmebexScenes scene, NavigationState state, bool isPreSetup){
		// skippedAll makes every screen count as completed; otherwise a record must match the
		// scene, state and setup phase.
		return (completedTutorials.skippedAll || (completedTutorials.list.Find (temp => temp.scene == scene && temp.state == state && temp.isPreSetup == isPreSetup) != null));
	}

	public void CompletedCurrentTutorial(){
		if (currentTutorial != null) {
			// The pre-setup and post-setup variants of a screen are recorded apart.
			if(completedTutorials.list.Find (temp => temp.scene == currentTutorial.scene && temp.state == currentTutorial.state && temp.isPreSetup == currentTutorial.isPreSetup) == null){
				completedTutorials.list.Add (new TutorialScreenDictSerializable (currentTutorial.scene, currentTutorial.state, currentTutorial.isPreSetup));
				SaveCompletedTutorials ();
			}else{
				Debug.LogErrorFormat("Current Tutorial already completed - Scene: {0} State: {1}", currentTutorial.scene, currentTutorial.state);
			}
		}else{
			Debug.LogError ("Current Tutorial is null");
		}
		// The overlay is hidden whether or not a record was added, but it is not destroyed.
		Show (false);
	}

	public void RestartTutorials(){
		// Replaces the record with a new CompletedTutorials and saves it; any current overlay is
		// left as it is.
		completedTutorials = new CompletedTutorials ();
		SaveCompletedTutorials ();
	}

	private void StopTutorials(){
		completedTutorials.skippedAll = true;
		SaveCompletedTutorials ();
		// Hide runs while the overlay still exists, so input is restored and the overlay hidden
		// before it is destroyed.
		Hide ();
		if (currentTutorial != null && currentTutorial.canvasItem != null) {
			Destroy (currentTutorial.canvasItem.gameObject);
			currentTutorial = null;
		}
	}

	private TutorialScreenDict GetTutorial(NavigationItem navItem){
		// Returns the first entry matching the scene, state and current setup phase, or null.
		TutorialScreenDict tut = tutorials.Find (temp => (temp.scene == navItem.scene && temp.state == navItem.state && temp.isPreSetup == isPreSetup));
		return tut;
	}

	public void Next(){
		if(currentTutorial != null && currentTutorial.canvasItem != null){
			currentTutorial.canvasItem.Next ();
		}
	}

	public void CloseTutorial(){
		// The two callbacks given either record the current tutorial as completed or stop all
		// tutorials.
		GameManager.ShowMessage (RenneVo.Tools.LanguageManager.Get ("skip_tutorial"),
			RenneVo.Tools.LanguageManager.Get ("notif_skip_tutorial"),
			RenneVo.Tools.LanguageManager.Get ("cancel"),
			RenneVo.Tools.LanguageManager.Get ("skip_section"),
			RenneVo.Tools.LanguageManager.Get ("skip_all"), null, 
			obj => CompletedCurrentTutorial(),
			obj => StopTutorials(), null, null, null);
	}

	private void LoadCompletedTutorials(){
		Serializer<CompletedTutorials> serializer = new Serializer<CompletedTutorials>("SERIALIZER_KEY_PLACEHOLDER");
		completedTutorials = serializer.LoadSerialized (Application.persistentDataPath + "/ct.pmb", true);
		// When the load returns null, an empty record is used instead.
		if (completedTutorials == null) {
			completedTutorials = new CompletedTutorials();
		}
	}

	private void SaveCompletedTutorials(){
		Serializer<CompletedTutorials> serializer = new Serializer<CompletedTutorials>("SERIALIZER_KEY_PLACEHOLDER");
		serializer.SaveSerialized (Application.persistentDataPath + "/ct.pmb", completedTutorials, true);
	}
}
