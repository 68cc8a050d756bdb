/*
 * Hooks a Toggle's value changes to an empty handler, falling back to the Toggle on the same
 * object when none is assigned.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Events;

using UnityEngine.EventSystems;



public class ToggleFlag : MonoBehaviour
{
	public Toggle toggle;
	

	private void Awake()
	{
		// `is null` bypasses Unity's overloaded equality, so GetComponent runs only when the field
		// holds no reference at all.
		if (toggle is null)
		{
			this.toggle = GetComponent<Toggle>();
		}
		this.toggle.onValueChanged.AddListener(new UnityAction<bool>(this.Toggled));
	}

	private void OnDestroy()
	{
		// Removes every listener added from code to this toggle, including any added by other
		// scripts.
		this.toggle.onValueChanged.RemoveAllListeners();
	}

	private void Toggled(bool value)
	{
		
	}
	void Start()
    {
        
    }

    void Update()
    {
        
    }
}
