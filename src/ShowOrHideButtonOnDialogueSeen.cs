/*
 * Shows or hides its object depending on whether a given story path has been visited. The check
 * runs on every window-open event and once shortly after Awake, and the parent list's navigation
 * is rebuilt whenever visibility changes.
 */
using UnityEngine;

public class ShowOrHideButtonOnDialogueSeen : MonoBehaviour
{
    public string indexToTest;
    public bool setActive;
    public UnityEngine.Events.UnityEvent called;
    void Awake()
    {
        GameManager.events.OnWindowOpened += TestWindowOpened;
        // The string-based Invoke can only call the parameterless overload, which forwards null.
        Invoke("TestWindowOpened", 0.02f);
    }
    void OnDestroy()
    {
        GameManager.events.OnWindowOpened -= TestWindowOpened;
    }
    void TestWindowOpened()
    {
        TestWindowOpened(null);
    }

    ButtonList _l;
    ButtonList list
    {
        get
        {
            if (!_l)
            {
                _l = GetComponentInParent<ButtonList>();
            }
            return _l;
        }
    }
    /// <summary>
    /// With setActive false, a visited path hides the object and an unvisited one leaves it as it
    /// is. With setActive true, the object is shown only if the path was visited. The called event
    /// fires on every check.
    /// </summary>
    void TestWindowOpened(MenuWindow w)
    {
        bool oldState = this.gameObject.activeSelf;
        bool newState =oldState;

        int visitCount = DialogueManager.story.state.VisitCountAtPathString(indexToTest);

        if(!setActive && visitCount > 0)
        {
            newState = false;
        }
        else if(setActive)
        {
            newState = visitCount != 0;
        }
        this.gameObject.SetActive(newState);

        called.Invoke();

        if(oldState!=newState && list)
        {
            list.InitializeNavigation();
        }
    }
}
