/*
 * Wraps an inspector-configured UnityEvent so it can be fired through TriggerEvent, with listeners
 * added or removed at runtime.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimatorEvent : MonoBehaviour 
{
	[SerializeField]
	private UnityEvent onEvent;

	public void TriggerEvent()
	{
		if(onEvent != null)
		{
			onEvent.Invoke();
		}
	}

	public void AddListener(UnityAction action)
	{
		onEvent.AddListener(action);
	}

	public void RemoveListener(UnityAction action)
	{
		onEvent.RemoveListener(action);
	}
}
