/*
 * Base class for parts of a menu window. It finds its parent MenuWindow lazily and calls
 * Initialize on each enable. It runs HandleInput each frame only while that window is active and
 * on top, and subclasses override these hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using NaughtyAttributes;
using DG.Tweening;

public class MenuElement : MonoBehaviour 
{
	MenuWindow _w;

	public MenuWindow window
	{
		get
		{
			if (!_w) { _w = GetComponentInParent<MenuWindow>(); }
			return _w;
		}
	}

	[SerializeField]
	protected Selectable _startingSelectedObject;

	protected virtual void OnEnable () 
	{
		Initialize();
	}

	public virtual void Initialize()
	{
		
	}

	public virtual Selectable Select()
	{
		return GetStartingSelectedObject();
	}

	public virtual Selectable GetStartingSelectedObject()
	{
		return _startingSelectedObject;
	}

	public void SetStartingSelectedObject(Selectable s)
	{
		_startingSelectedObject = s;
	}

	protected virtual void Update () 
	{
		if (window.windowActive && window.isOnTop)
		{
			HandleInput();
		}
	}

	protected virtual void HandleInput()
	{

	}
}
