/*
 * Raises OnReachingEnd when a vertical ScrollRect nears its bottom. The content height at the last
 * trigger is stored in currentContentSize, so the event does not repeat until the height changes.
 * The first two qualifying scroll events are swallowed, and scrolling back up resets that count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RenneVo.Tools;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectHandler : MonoBehaviour {

	ScrollRect scrollRect {
		get {
			return GetComponent<ScrollRect>();
		}
	}

	[SerializeField]
	float currentContentSize;
	[SerializeField]
	int calledCount;
	[SerializeField]
	float previousPos;

    [Space]
	public UnityEvent OnReachingEnd;

	public float reachingEnd = 500;

	public void OnScrollChanged(Vector2 pos) {
		// Content shorter than the viewport is recorded, so it cannot trigger the event.
		if (scrollRect.content.sizeDelta.y < scrollRect.viewport.rect.size.y)
		{
			currentContentSize = scrollRect.content.sizeDelta.y;
		}
		if(previousPos < pos.y && calledCount > 0)
		{
			calledCount = 0;
		}
		// For example, content 2000 high at pos.y 0.2 gives 400 < 500 and qualifies; the third
		// such call fires the event.
		if (!Mathf.Approximately(currentContentSize, scrollRect.content.sizeDelta.y) && (pos.y * scrollRect.content.sizeDelta.y) < reachingEnd) 
		{
			if (calledCount < 2)
			{
				calledCount ++;
				return;
			}
			calledCount = 0;
			currentContentSize = scrollRect.content.sizeDelta.y;
			OnReachingEnd.Invoke();
		}
		previousPos = pos.y;
	}

	/// <summary>
	/// When the content is no taller than the recorded height, as after a list reset, clearing the
	/// record lets the trigger fire again.
	/// </summary>
	public void ContentDimensionsChanged() {
		if (scrollRect.content.sizeDelta.y <= currentContentSize)
		{
			currentContentSize = 0;
		}
	}
}
