/*
 * Text box with hooks that the tutorial controllers call to fade, hide and position it; FadeIn and
 * CalculatePosition can be overridden.
 */
using UnityEngine;

namespace Wellazo.Tutorial {
    [RequireComponent(typeof(CanvasGroup))]
    public class TutorialTextBox : MonoBehaviour {
        public virtual void FadeIn() {

        }

        public void FadeOut() {

        }

        public void Hide() {

        }

        public virtual void CalculatePosition() {

        }
    }
}
