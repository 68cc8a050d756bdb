/*
 * A trigger zone that sets one progress flag to setUnlocked on entry and then asks the game events
 * to check progress. The flag is chosen in two steps: levelEnum picks a level, and the matching
 * per-level enum field gives the value. ParseChoice returns that value boxed as Enum, which serves
 * as the key into progressData.
 */
using System;
using NaughtyAttributes;
using UnityEngine;
 using static SetSaveBoolZone.ChoiceEnum;

 public class SetSaveBoolZone : TriggerZone
{
    [Serializable]
    public class ChoiceEnum
    {
        public enum ProgressType
        {
            ShallowsProgress,
            GroveProgress,
            OpenOceanProgress,
            NewCarcniaProgress,
            ScuttleportProgress,
            UnfathomProgress,
            TheBleachedCityProgress,
            TrashIslandProgress
        }

        /// <summary>
        /// Only the field that matches levelEnum is read; the others are ignored.
        /// </summary>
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

    [SerializeField] public SetSaveBoolZone.ChoiceEnum choice;
    public bool setUnlocked;

    [Button]
    public void TestParse()
    {
        ParseChoice(choice);
        var progressBool = GameManager.instance.activeCrabfile.progressData[ParseChoice(choice)];
        print(progressBool.name + " and its status is: " + progressBool.unlocked);
    }

    /// <summary>
    /// For example, levelEnum TrashIslandProgress returns the trashIslandProgress value. A
    /// levelEnum value not handled here throws ArgumentOutOfRangeException.
    /// </summary>
    public Enum ParseChoice(ChoiceEnum choice)
    {
        switch (choice.levelEnum)
        {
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
                throw new ArgumentOutOfRangeException();
        }
    }

    public override void EnterZone()
    {
        // setUnlocked is written directly, so the zone can lock a flag as well as unlock it.
        GameManager.instance.activeCrabfile.progressData[ParseChoice(choice)].unlocked = setUnlocked;
        GameManager.events.CheckProgress();
    }
}
