/*
 * Persistent singleton that coordinates tutorials; it is spawned from the TutorialMaster resource
 * on first access if none has awoken yet. It keeps one completion flag per TUTORIALS value, a
 * shared active flag and a single registered TutorialController, and it drives the previous, next,
 * nextBack and skip buttons under its first child. Next and Previous forward to the registered
 * tutorial and then set every button from that tutorial's interactable answers. Each scene load
 * disables the buttons and, once all tutorials are completed, deactivates tutorials.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Wellazo.Tutorial {
    public class TutorialMasterController : MonoBehaviour {
        private static TutorialMasterController _instance;
        public static TutorialMasterController instance {
            get {
                if (_instance == null) {
                    _instance = Instantiate(Resources.Load<GameObject>("TutorialMaster")).GetComponent<TutorialMasterController>();
                    _instance.name = "TutorialMaster";
                }
                return _instance;
            }
        }

        public Button previous, next, nextBack, skip;
        /// <summary>
        /// Indexed by (int)TUTORIALS and sized to the enum's count, so each value must cast to an
        /// index below that count.
        /// </summary>
        [SerializeField] bool[] completedTutorials;
        [SerializeField] TutorialController currentTutorial;
        Canvas _canvas;

        Canvas canvas {
            get {
                if (!_canvas) {
                    _canvas = transform.GetChild(0).GetComponent<Canvas>();
                }
                return _canvas;
            }
        }

        void Awake() {
            // A duplicate is destroyed; only the surviving instance is kept across scene loads.
            if (_instance == null) {
                _instance = this;
            }
            else if (_instance != this) {
                Destroy(gameObject);
            }
            if (_instance == this) {
                DontDestroyOnLoad(gameObject);
            }

            completedTutorials = new bool[EnumsHelper.Count<TUTORIALS>()];
            // Build index 0 hides the buttons; in other scenes they are disabled if active was
            // ever set and hidden otherwise.
            if (SceneManager.GetActiveScene().buildIndex == 0) {
                HideButtons();
            }
            else if (_active != null) {
                DisableButtons();
            }
            else {
                HideButtons();
            }
        }

        void OnEnable() {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        void OnDisable() {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
            DisableButtons();
            bool completedAll = true;
            // The scan stops at the first false flag; an empty array counts as all completed.
            foreach (bool temp in completedTutorials) {
                if (!temp) {
                    completedAll = false;
                    break;
                }
            }
            if (completedAll) {
                Debug.Log("Completed Tutorials");
                SetActive(false);
            }
        }

        /// <summary>
        /// Null until first set, which lets Awake tell whether active was ever assigned.
        /// </summary>
        bool? _active;
        public bool active {
            get {
                // Reading this before any assignment throws InvalidOperationException from the
                // nullable cast.
                return (bool)_active;
            }
            set {
                _active = value;

                Activate(value);
            }
        }

        internal void SettingUp() {
            next.interactable = true;
            nextBack.interactable = true;
            nextBack.GetComponent<Image>().raycastTarget = true;
            skip.interactable = true;
            previous.interactable = false;
            transform.GetChild(0).gameObject.SetActive(true);
            // Previous also restores this sorting order when a tutorial steps back from its
            // finished state.
            canvas.sortingOrder = 12;
        }

        internal void DisableButtons() {
            next.interactable = false;
            nextBack.interactable = false;
            nextBack.GetComponent<Image>().raycastTarget = false;
            skip.interactable = false;
            previous.interactable = false;
        }

        internal void HideButtons() {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        void Activate(bool val) {
            if (currentTutorial) {
                currentTutorial.Activate(val);
            }
        }

        public void RegisterTutorial(TutorialController tutorial) {
            currentTutorial = tutorial;
        }

        public void UnregisterTutorial(TutorialController tutorial) {
            // Only the current registration is cleared, so a late OnDestroy from an older tutorial
            // leaves a newer one registered.
            if (currentTutorial == tutorial) {
                currentTutorial = null;
            }
            // Also true when the registered tutorial was destroyed without unregistering.
            if (!currentTutorial) {
                DisableButtons();
            }
        }

        internal void SetActive(bool activate) {
            if (activate) {
                // Activating clears every completion flag, so all tutorials run again; the flags
                // are cleared before active is set.
                completedTutorials = new bool[EnumsHelper.Count<TUTORIALS>()];
            }
            else {
                HideButtons();
            }
            active = activate;
        }

        private void Start() {
            if (completedTutorials == null) {
                completedTutorials = new bool[EnumsHelper.Count<TUTORIALS>()];
            }
        }

        public void CompletedTutorial(TUTORIALS tutorial) {
            completedTutorials[(int)tutorial] = true;
        }

        public bool IsCompleted(TUTORIALS tutorial) {
            return completedTutorials[(int)tutorial];
        }

        public void Previous() {
            bool nextBlocked = false, previousBlocked = false;
            if (currentTutorial) {
                if (currentTutorial.ShowPrevious()) {
                    // ShowPrevious returns true when leaving the finished state, and the canvas
                    // then goes back to sorting order 12.
                    canvas.sortingOrder = 12;
                }
                nextBlocked = nextBlocked || !currentTutorial.IsNextInteractable();
                previousBlocked = previousBlocked || !currentTutorial.IsPreviousInteractable();
            }

            // Without a registered tutorial, both flags stay false and every button is enabled;
            // skip follows next.
            next.interactable = !nextBlocked;
            nextBack.interactable = !nextBlocked;
            nextBack.GetComponent<Image>().raycastTarget = !nextBlocked;
            skip.interactable = !nextBlocked;
            previous.interactable = !previousBlocked;
        }

        public void Next() {
            bool nextBlocked = false, previousBlocked = false;
            if (currentTutorial) {
                currentTutorial.ShowNext();
                nextBlocked = nextBlocked || !currentTutorial.IsNextInteractable();
                previousBlocked = previousBlocked || !currentTutorial.IsPreviousInteractable();
            }

            next.interactable = !nextBlocked;
            nextBack.interactable = !nextBlocked;
            nextBack.GetComponent<Image>().raycastTarget = !nextBlocked;
            skip.interactable = !nextBlocked;
            previous.interactable = !previousBlocked;
        }

        public void Skip() {
            // Setting active to false also calls Activate(false) on the registered tutorial before
            // its content is hidden here.
            active = false;
            if (currentTutorial) {
                currentTutorial.content.SetActive(false);
            }
            HideButtons();
        }
    }
}
