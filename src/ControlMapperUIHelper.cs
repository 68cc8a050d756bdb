/*
 * Wraps a Rewired ControlMapper as a menu window that opens and closes with the mapper's own
 * screen events.
 */
using UnityEngine;
using Rewired.UI.ControlMapper;
using Rewired;

public class ControlMapperUIHelper : MenuWindow
{
    [NaughtyAttributes.Required]
    public ControlMapper controlMapper;

    [NaughtyAttributes.Required]
    public GameObject controlMapperCanvas;

    protected override void Awake()
    {
        base.Awake();

        controlMapper.onScreenClosed += Close;
        controlMapper.onScreenOpened += OpenWithButton;

        // Starts closed when its canvas is not active in the hierarchy.
        if (!controlMapperCanvas.activeInHierarchy)
        {
            Close();
        }

        // Points the mapper at the scene's Rewired InputManager.
        controlMapper.rewiredInputManager = FindObjectOfType<InputManager>();
    }

    protected override GameObject baseObject
    {
        get
        {
            return controlMapper.gameObject;
        }
    }

    protected override void FinishClosing()
    {
        windowActive = false;

        previousSelectedObject = null;

        // Closing destroys the mapper object rather than hiding it, then restores the mouse state
        // two frames later and refreshes text and window ordering.
        Destroy(baseObject);

        if (showMouseWhileOpen)
        {
            Util.Runin2Frames(GameManager.instance.UpdateMouseState);
        }

        LocalizedText.RefreshAllText(true, false);
        GUIManager.instance.RefreshWindowOrdering(true);
    }
}
