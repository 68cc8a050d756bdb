/*
 * Drives a component from one progress flag in the save data. On enable it subscribes to
 * GameManager.events.OnProgressCheck and checks CrabFile.current's progress at once, and each
 * check fires isUnlocked or isNotUnlocked. The flag comes from myChoice, which prefers an assigned
 * override interactable's choice over the local one. ParseChoice turns that choice into the enum
 * value that indexes ProgressData. Subclasses can override UpdateState to react in their own way.
 */
using UnityEngine;
using UnityEngine.Events;
using NaughtyAttributes;
using Debug = UnityEngine.Debug;

public class ProgressReaderBase : ReaderBase {


    /// <summary>
    /// Only the field that matches levelEnum is read; the other per-level fields are ignored.
    /// </summary>
    [System.Serializable]
    public class ChoiceEnum {

        public enum ProgressType {
            ShallowsProgress,
            GroveProgress,
            OpenOceanProgress,
            NewCarcniaProgress,
            ScuttleportProgress,
            UnfathomProgress,
            TheBleachedCityProgress,
            TrashIslandProgress,
        }
        
        public ProgressType levelEnum;
        public ProgressData.ShallowsProgress shallowsChoice;
        public ProgressData.ExpiredGroveProgress groveProgress;
        public ProgressData.OpenOceanProgress openOceanProgress;
        public ProgressData.NewCarciniaProgress newCarciniaProgress;
        public ProgressData.ScuttleportProgress scuttleportProgress;
        public ProgressData.TheUnfathomProgress unfathomProgress;
        public ProgressData.TheBleachedCityProgress theBleachedCityProgress;
        public ProgressData.TrashIslandProgress trashIslandProgress;
    }
    
    
    
    /// <summary>
    /// The HideIf attribute reads this by name, so the local choice field is hidden in the
    /// inspector while an override interactable is assigned.
    /// </summary>
    protected override bool overrideChoiceValues
    {
        get
        {
            return (choiceOverrideInteractable != null);
        }
    }

    [BoxGroup("SaveData Flag")]
    [HideIf(EConditionOperator.Or, new []{ "overrideChoiceValues", "forceUnlock" } )]
    [SerializeField]
    private ChoiceEnum choice;

    [BoxGroup("SaveData Flag")]
    [ShowIf(nameof(showDefaultEvents))]
    public SaveStateInteractableEntity choiceOverrideInteractable;

    /// <summary>
    /// Prefers the override interactable's choice. UpdateState in this class reads this property,
    /// and subclasses may use it too.
    /// </summary>
    public ChoiceEnum myChoice
    {
        get
        {
            if (choiceOverrideInteractable)
            {
                return choiceOverrideInteractable.choice;
            }
            return choice;
        }
    }

    [BoxGroup("Debug")]
    [ShowIf(nameof(showDefaultEvents))]
    public bool forceUnlock;

    /// <summary>
    /// When set, the first unlocked result is swallowed: the flag clears and no event fires, so
    /// only a later check invokes isUnlocked. Not-unlocked results still fire as usual.
    /// </summary>
    public bool delayActivate;

    protected virtual void OnEnable()
    {
        // OnDisable removes this handler, so a disabled reader ignores progress checks and
        // re-checks as soon as it is enabled again.
        GameManager.events.OnProgressCheck += CheckProgressData;
        CheckProgressData(CrabFile.current.progressData);
    }

    protected virtual void OnDisable()
    {
        GameManager.events.OnProgressCheck -= CheckProgressData;
    }

    #region Progress Reader

    public void CheckProgressData(ProgressData data)
    {
        UpdateState(data);
    }
    public virtual void UpdateState(ProgressData data)
    {
        // forceUnlock counts as unlocked whatever the data says. Example with delayActivate set:
        // the check in OnEnable finds the flag unlocked and only clears delayActivate, and the
        // next OnProgressCheck then fires isUnlocked.
        if (data[ParseChoice(myChoice)].unlocked || forceUnlock) {
            if (delayActivate) {
                delayActivate = false;
            }
            else {
                isUnlocked.Invoke();
            }
        }
        else {
            isNotUnlocked.Invoke();
        }
    }

    #endregion

    #region Testing

    [Button]
    public void TestParse() {
        // Reads GameManager.instance.activeCrabfile rather than CrabFile.current, and runs a real
        // check, so the events fire.
        var data = GameManager.instance.activeCrabfile.progressData;
        var flag = data[ParseChoice(myChoice)];
        CheckProgressData(GameManager.instance.activeCrabfile.progressData);
        print(flag.name + " and its status is: " + flag.unlocked);
    }

    /// <summary>
    /// Returns the selected level's flag boxed as System.Enum; for example levelEnum GroveProgress
    /// returns the groveProgress value. A levelEnum outside the eight named values throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static System.Enum ParseChoice(ChoiceEnum choice) {
        switch (choice.levelEnum) {
            case ChoiceEnum.ProgressType.ShallowsProgress:
                return choice.shallowsChoice;
            case ChoiceEnum.ProgressType.GroveProgress:	
                return choice.groveProgress;
            case ChoiceEnum.ProgressType.OpenOceanProgress:
                return choice.openOceanProgress;
            case ChoiceEnum.ProgressType.NewCarcniaProgress:
                return choice.newCarciniaProgress;
            case ChoiceEnum.ProgressType.ScuttleportProgress:
                return choice.scuttleportProgress;
            case ChoiceEnum.ProgressType.UnfathomProgress:
                return choice.unfathomProgress;
            case ChoiceEnum.ProgressType.TheBleachedCityProgress:
                return choice.theBleachedCityProgress;
            case ChoiceEnum.ProgressType.TrashIslandProgress:
                return choice.trashIslandProgress;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public void TestEvent()
    {
        print("This Worked!");
    }
    
    #endregion
}
