/*
 * Writes one progress flag's unlocked state into the active save file's progress data. Awake
 * captures GameManager.instance.activeCrabfile.progressData once. SetProgress later sets the flag
 * chosen by choice to setUnlocked, which defaults to true, so a setter left at its defaults
 * unlocks the flag. ChoiceEnum and ParseChoice have the same shape as the reader's versions and
 * pick the per-level flag named by levelEnum.
 */
using NaughtyAttributes;
using UnityEngine;

public class ProgressSetterBase : MonoBehaviour
{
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
    
    public bool setUnlocked = true;
    /// <summary>
    /// This is null until Awake runs, so SetProgress and TestParse need Awake to have run first;
    /// writes keep going to the data captured at that point.
    /// </summary>
    private ProgressData progressData;
    
    public ChoiceEnum choice;
    
    /// <summary>
    /// With setUnlocked false, the same call locks the flag again; subclasses can override this to
    /// add behaviour.
    /// </summary>
    public virtual void SetProgress() {
        progressData[ParseChoice(choice)].unlocked = setUnlocked;
    }

    private void Awake()
    {
        GetProgressData( GameManager.instance.activeCrabfile.progressData);
    }

    private void GetProgressData(ProgressData data) {
        progressData = data;
    }
    
    [Button]
    public void TestParse() {
        ParseChoice(choice);
        var flag = progressData[ParseChoice(choice)];
        print(flag.name + " and its status is: " + flag.unlocked);
    }

    /// <summary>
    /// Uses the same mapping as the reader's static version; a levelEnum outside the eight named
    /// values throws ArgumentOutOfRangeException.
    /// </summary>
    public System.Enum ParseChoice(ChoiceEnum choice) {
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
}
