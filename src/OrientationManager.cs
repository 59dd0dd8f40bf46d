using System;
using UnityEngine;
using UnityEngine.UI;

public class OrientationManager : MonoBehaviour {

	/// <summary>
	/// PlayerPrefs key for the saved orientation: stored 1 for landscape, 0 for portrait; absence
	/// reads as portrait.
	/// </summary>
	private const string OrientationStr = "SolmebexOrientation";

	private Action<bool> onFlipped;
	public static event Action<bool> onOrientationChange;
	public static event Action onAspectRatioChange;

	private bool isPrefLandscape
	{
		get
		{
            return PlayerPrefs.GetInt(OrientationStr, 0) > 0;
		}
		set
		{
            PlayerPrefs.SetInt(OrientationStr, value ? 1 : 0);
		}
	}

	private void Start() {
		SetOrientation (isPrefLandscape, null);
	}

	/// <summary>
	/// Forces a fixed orientation of the mode unless the screen is in one, then limits autorotation
	/// to the two orientations of that mode and switches back to AutoRotation; the choice is
	/// persisted and onFlipped(true) is called at once.
	/// </summary>
	public void SetOrientation(bool landscape, Action<bool> onFlipped) {
		this.onFlipped = onFlipped;

        //Generally match the current orinetation to the landscape state
        if (landscape) {
            if (Screen.orientation != ScreenOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeRight) {
                Debug.Log("Force Orientation Landscape");
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
        } else if (!landscape) {
            if (Screen.orientation != ScreenOrientation.Portrait && Screen.orientation != ScreenOrientation.PortraitUpsideDown) {
                Debug.Log("Force Orientation Portrait");
                Screen.orientation = ScreenOrientation.Portrait;
            }
        }

        //Set exact autorotation settings
		Screen.autorotateToLandscapeLeft = landscape;
		Screen.autorotateToLandscapeRight = landscape;
		Screen.autorotateToPortrait = !landscape;
		Screen.autorotateToPortraitUpsideDown = !landscape;

        //Set screen to match state. If mismatch, waits until user orients correctly again
		Screen.orientation = ScreenOrientation.AutoRotation;

		isPrefLandscape = landscape;

		Debug.Log("SET ORIENTATION Landscape state: " + landscape + " Screen Orientation: " + Screen.orientation);

		if (this.onFlipped != null) {
			this.onFlipped(true);
		}
	}

	/// <summary>
	/// Unsubscribes itself first so it handles a single orientation change, then runs the callback
	/// and closes any notification.
	/// </summary>
	private void DeviceFlipped(bool isLandscape) {
		onOrientationChange -= DeviceFlipped;

		Debug.Log("FLIPPED: " + Screen.orientation);

		if (this.onFlipped != null) {
			this.onFlipped(true);
		}

		//Clears notification
		GameManager.instance.notificationPnl.Close();
	}

    public void OrientationChanged() {
        if (onOrientationChange != null && GameManager.exists) {
			onOrientationChange(IsLandscape());
        }
    }

    public static bool IsLandscape() {
        // Derived from pixel size rather than Screen.orientation; a square screen counts as
        // portrait.
        return Screen.width > Screen.height;
    }
}
