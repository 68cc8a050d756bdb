/*
 * Base for components that expose isUnlocked and isNotUnlocked events; Awake adds the virtual
 * IsUnlocked and IsNotUnlocked hooks as listeners, so subclasses react by overriding them.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class ReaderBase : MonoBehaviour {

    protected virtual bool overrideChoiceValues
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// A subclass that returns false hides both events in the inspector through ShowIf.
    /// </summary>
    public virtual bool showDefaultEvents
    {
        get
        {
            return true;
        }
    }
    
    [ShowIf(nameof(showDefaultEvents))]
    public UnityEvent isNotUnlocked;
    
    [ShowIf(nameof(showDefaultEvents))]
    public UnityEvent isUnlocked;

    protected virtual void Awake()
    {
        isUnlocked.AddListener(IsUnlocked);
        isNotUnlocked.AddListener(IsNotUnlocked);
    }

    private void OnDestroy()
    {
        // Removes only listeners added from code, such as Awake's; listeners set in the inspector
        // are persistent and stay.
        isUnlocked.RemoveAllListeners();
        isNotUnlocked.RemoveAllListeners();
    }

    public virtual void IsUnlocked() 
    {
        
    }

    public virtual void IsNotUnlocked()
    {
        
    }

    public void DestroySelf() {
        Destroy(this.gameObject);
    }

}
