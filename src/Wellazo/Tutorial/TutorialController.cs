/*
 * Base for per-screen tutorials that walk a list of text boxes under a shared master. Awake hides
 * the content, Start passes the master's active flag to Activate, and subclasses supply AfterStart
 * and StartTutorial. Setup turns the shared flag on when this tutorial is unfinished; SetOn then
 * resets the walk, and the first box appears after initialDelay. ShowNext and ShowPrevious move
 * index, which is -1 before the first box and equal to the count once finished, and the master
 * reads the two Interactable methods to set its buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

namespace Wellazo.Tutorial {
    [DisallowMultipleComponent]
    public abstract class TutorialController : MonoBehaviour {
        public abstract TUTORIALS GetTutorialType();

        public List<TutorialTextBox> textBoxSequence;
        public float initialDelay = 0.4f;
        public GameObject content;
        protected int index = -1;

        protected Image backImage {
            get {
                return null;
            }
        }

        /// <summary>
        /// Forwards to the master; setting it also makes the master call Activate on its registered
        /// tutorial.
        /// </summary>
        protected bool active {
            get {
                return TutorialMasterController.instance.active;
            }
            set {
                TutorialMasterController.instance.active = value;
            }
        }

        protected virtual void Awake() {
            content.SetActive(false);
        }

        void Start() {
            Activate(active);
        }

        public void Activate(bool activate) {
            // AfterStart runs in both cases, before the content is started or hidden.
            AfterStart();
            if (activate) {
                StartTutorial();
            }
            else {
                content.SetActive(false);
            }
        }

        protected abstract void AfterStart();
        protected abstract void StartTutorial();

        /// <summary>
        /// Hides every box, rewinds to before the first box, and lets the master enable its buttons
        /// for a new run.
        /// </summary>
        protected void Reset() {
            FadeOutTextBoxes();
            index = -1;
            TutorialMasterController.instance.SettingUp();
        }

        protected void Setup() {
            // An unfinished tutorial switches the shared flag on; a completed one leaves the flag
            // as it is.
            if (!active && !TutorialMasterController.instance.IsCompleted(GetTutorialType())) {
                active = true;
            }
            if (active) {
                SetOn(false);
                ShowNextDelayed();
            }
            else {
                SetOff(false);
            }
        }

        protected void FadeOutTextBoxes() {
            foreach (TutorialTextBox temp in textBoxSequence) {
                temp.Hide();
            }
        }



        public bool ShowPrevious() {
            // There is nothing to go back to at the first box or while the content is hidden.
            if (!content.activeSelf || index == 0)
                return false;

            bool back = false;
            // Returns true only when stepping back from the finished state, where no box is shown
            // and the last box reappears.
            if (index >= textBoxSequence.Count) {
                if (backImage) {
                    StartCoroutine(FadeBackAlpha(false, 0.1f));
                }
                back = true;
            }
            if (index < textBoxSequence.Count)
                textBoxSequence[index].FadeOut();
            index--;
            textBoxSequence[index].FadeIn();

            return back;
        }

        public void ShowNext() {

            if (!content.activeSelf || index >= textBoxSequence.Count)
                return;

            if (index >= 0)
                textBoxSequence[index].FadeOut();
            index++;
            // For example, with 3 boxes, index 2 moves to 3, nothing fades in, and the tutorial is
            // marked completed; further calls then return early.
            if (index < textBoxSequence.Count)
                textBoxSequence[index].FadeIn();
            if (index >= textBoxSequence.Count) {
                if (backImage) {
                    StartCoroutine(FadeBackAlpha(true, 0.3f));
                }
                Completed();
            }
        }

        public void ShowNextDelayed() {
            // Invoke looks up the method by name, so this string must match ShowNext.
            Invoke("ShowNext", initialDelay);
        }

        public bool IsPreviousInteractable() {
            // Both buttons report interactable while the content is hidden.
            return !content.activeSelf || index > 0;
        }

        public bool IsNextInteractable() {
            return !content.activeSelf || index < textBoxSequence.Count;
        }

        protected virtual void SetOff(bool animated = true) {
            BlockRaycasts(false);
        }

        protected virtual void SetOn(bool animated = true) {
            Reset();
            BlockRaycasts(index < textBoxSequence.Count);
            // Each box recalculates its position at the start of a run.
            foreach (var temp in textBoxSequence)
                temp.CalculatePosition();
        }

        protected void BlockRaycasts(bool block) {
        }

        protected void Completed() {
            TutorialMasterController.instance.CompletedTutorial(GetTutorialType());
        }

        IEnumerator FadeBackAlpha(bool fadeOut, float duration) {
            float v = 1;
            float startingA = (float)90 / 255;
            var col = backImage.color;
            backImage.enabled = true;
            while (v > 0) {
                v -= Time.deltaTime / duration;
                col.a = startingA * (fadeOut ? v : 1 - v);
                backImage.color = col;
                yield return null;
            }
            if (fadeOut) {
                backImage.enabled = false;
            }
        }

        protected virtual void OnDisable() {
            // Leaving a tutorial unfinished counts as completing it. The GameManager.exists check
            // avoids touching instance, which would spawn a new master, when that check fails.
            if (GameManager.exists && !TutorialMasterController.instance.IsCompleted(GetTutorialType())) {
                Completed();
            }
        }

        void OnDestroy() {
            if (GameManager.exists) {
                // Same guard as in OnDisable, so no new master is spawned just to unregister.
                TutorialMasterController.instance.UnregisterTutorial(this);
            }
        }
    }
}
