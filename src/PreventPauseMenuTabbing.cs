/*
 * Tracks, in a static list, each instance whose own MenuWindow is currently open; tabbingPrevented
 * is true while the list has any entry. Window open and close events from GameManager add and
 * remove the instance. Disabling it also removes it, so a hidden window does not keep blocking.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreventPauseMenuTabbing : MonoBehaviour
{
    private MenuWindow window;
    /// <summary>
    /// The Contains checks keep each instance in the list at most once.
    /// </summary>
    static List<PreventPauseMenuTabbing> activeScripts = new List<PreventPauseMenuTabbing>();

    public static bool tabbingPrevented { get { return activeScripts.Count > 0; } }

    void Awake()
    {
        window = GetComponent<MenuWindow>();
        GameManager.events.OnWindowOpened += TryOpen;
        GameManager.events.OnWindowClosed += TryClose;
    }

    /// <summary>
    /// Removes the handlers added in Awake.
    /// </summary>
    private void OnDestroy()
    {
        GameManager.events.OnWindowOpened -= TryOpen;
        GameManager.events.OnWindowClosed -= TryClose;
    }

    void TryOpen(MenuWindow openedWindow)
    {
        if (window == openedWindow && !activeScripts.Contains(this))
        {
            activeScripts.Add(this);
        }
    }
    void TryClose(MenuWindow closedWindow)
    {
        if (window == closedWindow && activeScripts.Contains(this))
        {
            activeScripts.Remove(this);
        }
    }

    private void OnDisable()
    {
        if (activeScripts.Contains(this))
        {
            activeScripts.Remove(this);
        }
    }
}
