/*
 * Wraps a UnityEvent in a public method that invokes the listeners set in the inspector.
 */
using UnityEngine;

public class DoEvent : MonoBehaviour
{
	public UnityEngine.Events.UnityEvent doEvent;

	public void DoTheEvent()
	{
		this.doEvent.Invoke();
	}
}
