/*
 * Fires isUnlocked or isNotUnlocked from the skill or world unlock named by choice. Awake
 * subscribes to OnUnlockCheck and checks CrabFile.current.unlocks at once, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Events;

public class UnlockReaderBase : ReaderBase {

    public SkillWorldUnlocks choice;

    private void Awake() {
        GameManager.events.OnUnlockCheck += CheckUnlockData;
        CheckUnlockData(CrabFile.current.unlocks);
    }

    private void OnDestroy() {
        GameManager.events.OnUnlockCheck -= CheckUnlockData;
    }

    public void CheckUnlockData(UnlockableData data)
    {
        if (data[choice].unlocked) {
            isUnlocked.Invoke();
        }
        else {
            isNotUnlocked.Invoke();
        }
    }

    public virtual void UpdateState(UnlockableData data) {
        
    }

    public virtual void IsUnlocked() {
        
    }

    public virtual void IsNotUnlocked() {
        
    }


}
