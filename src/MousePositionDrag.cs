/*
 * Drags the object with the mouse while the app has focus: each focused frame stores the cursor
 * position, and holding the left button moves the transform by the cursor delta.
 */
using UnityEngine;

public class MousePositionDrag : MonoBehaviour
{
    private bool m_currFrameHasFocus;
    private bool m_prevFrameHasFocus;
    private Vector3 m_prevMousePosition;

    private void Start()
    {
        m_currFrameHasFocus = false;
        m_prevFrameHasFocus = false;
    }

    private void Update()
    {
        m_currFrameHasFocus = Application.isFocused;

        // This reads last frame's focus before it is overwritten on the next line.
        bool didFocusTransition = m_prevFrameHasFocus;

        m_prevFrameHasFocus = m_currFrameHasFocus;

        if (!didFocusTransition && !m_currFrameHasFocus) { return; }

        Vector3 currMousePosition = Input.mousePosition;
        Vector3 prevMousePosition = m_prevMousePosition;

        Vector3 mousePositionDelta = currMousePosition - prevMousePosition;

        m_prevMousePosition = currMousePosition;

        // The first focused frame after an unfocused one only stores the position, so the cursor's
        // movement while unfocused never causes a jump.
        if (!didFocusTransition) { return; }

        if (Input.GetMouseButton(0))
        {
            // A 50-pixel cursor move shifts the object 1 unit.
            transform.position += 0.02f * mousePositionDelta;
        }
    }
}
