/*
 * Holds prompt text and layout references; CloseTopWindow closes the topmost GUI window.
 */
using PelbeLia;
using UnityEngine;

public class ContextPrompt : MonoBehaviour
{
    public RectTransform rectTF;
    public LocalizedText prompt;
    public LocalizedText button;

    public void CloseTopWindow()
    {
        GUIManager.instance.CloseTopWindow();
    }
}
