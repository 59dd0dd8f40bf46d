/*
 * Steps through a sequence of tutorial text boxes, with index at -1 before the first box. Show
 * hides every box and, when showing, advances after half a second. Next fades out the current box
 * and fades in the following one, and reports completion to TutorialManager once it passes the
 * last box; Previous steps back.
 */
using System;
using System.Collections.Generic;
using Wellazo.Tutorial;
using UnityEngine;

public class TutorialCanvasItem : MonoBehaviour {
    public Action onClose;
    public List<TutorialTextBox> textBoxSequence = new List<TutorialTextBox>();
    protected int index = -1;
    protected const float InitialDelay = 0.5f;

    public void Show(bool show) {
        // A delayed Next still queued from an earlier Show is dropped.
        CancelInvoke("Next");
        HideAllTextBoxes();
        if (show) {
            // Index is not reset here, so showing again continues from where it was; for example,
            // at index 1 the box at index 2 appears next unless Restart ran first.
            ShowNextDelayed();
        }
    }

    public void Restart() {
        HideAllTextBoxes();
        index = -1;
    }

    protected void HideAllTextBoxes() {
        foreach (TutorialTextBox temp in textBoxSequence) {
            if (temp) {
                temp.Hide();
            }
        }
    }

    public void ShowNextDelayed() {
        Debug.Log("NEXT Delay");
        Invoke("Next", InitialDelay);
    }

    public void Previous() {
        if (!gameObject.activeInHierarchy || index == 0)
            return;

        // After completion, index equals the count and there is no box to fade out.
        if (index < textBoxSequence.Count)
            textBoxSequence[index].FadeOut();
        index--;
        textBoxSequence[index].FadeIn();
    }

    public void Next() {
        // Once index reaches the count, Next does nothing, so completion is reported only once.
        if (!gameObject.activeInHierarchy || index >= textBoxSequence.Count)
            return;

        if (index >= 0)
            textBoxSequence[index].FadeOut();
        index++;
        if (index < textBoxSequence.Count)
            textBoxSequence[index].FadeIn();
        else {
            TutorialManager.instance.CompletedCurrentTutorial();
        }
    }

    public void CloseTutorial() {
        onClose?.Invoke();
    }
}
