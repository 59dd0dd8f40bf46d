/*
 * Switches a two-page player info panel by firing Animator triggers: "to2" for leftward swipes or
 * a request for page index 1, and "to1" for rightward swipes or page index 0. Start subscribes
 * Swiped to the static SwipeManager.OnSwipeDetected event, and OnDestroy removes it only while
 * GameManager.exists is true.
 */
using UnityEngine;

public class PlayerInfoAnimation : MonoBehaviour {

    [SerializeField]
    GameObject page1, page2;

    // Use this for initialization
    void Start () {
        SwipeManager.OnSwipeDetected += Swiped;	
	}

    /// <summary>
    /// Any Swipe value other than the six listed here matches no case and leaves the page as it is.
    /// </summary>
    private void Swiped(Swipe swipeDirection, Vector2 swipeVelocity) {
        switch (swipeDirection) {
            case Swipe.Left:
            case Swipe.UpLeft:
            case Swipe.DownLeft:
                GetComponent<Animator>().SetTrigger("to2");
                break;
            case Swipe.Right:
            case Swipe.UpRight:
            case Swipe.DownRight:
                GetComponent<Animator>().SetTrigger("to1");
                break;
        }
    }

    /// <summary>
    /// Page indices are zero-based. The trigger fires only when the target page object is inactive,
    /// so asking for the page already shown sets no trigger, and any other number does nothing.
    /// </summary>
    public void GoToPage(int page) {
        switch (page) {
            case 0:
                if (!page1.gameObject.activeSelf) {
                    GetComponent<Animator>().SetTrigger("to1");
                }
                break;
            case 1:
                if (!page2.gameObject.activeSelf) {
                    GetComponent<Animator>().SetTrigger("to2");
                }
                break;
        }
    }

    private void OnDestroy() {
        if(GameManager.exists)
            SwipeManager.OnSwipeDetected -= Swiped;
    }
}
