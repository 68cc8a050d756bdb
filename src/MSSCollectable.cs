/*
 * Describes one shell in a level by its index into the level manager's shell lists, and gives two
 * ways to put the player there. LoadGameAtShell activates the shell, then marks that shell's
 * load-zone sections as loaded in both the save data and the first level manager. TeleportToShell
 * is a coroutine that switches the shell on if needed, waits a quarter second, then runs the
 * shell's own teleport.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewMSSData", menuName = "Game Data/Levels/MSS Data")]
public class MSSCollectable : CollectableItemData
{
    public Level dest;
    public int index;
    public ShopDataBase[] notifiableShops;

    void Awake()
    {
        // Forces max to 1 whenever the asset awakes, overriding the inspector value.
        max = 1;
    }

    public void LoadGameAtShell()
    {
        MoonSnailShell shell = GetThisMoonSnailShell();
        shell.Activate(true);
        CrabFile.current.locationData.SetLoadedSections(shell.loadZone.sectionIndex, shell.loadZone.loadSections);
        LevelDirector.instance.levelManagers[0].SetSectionActive(shell.loadZone.sectionIndex, shell.loadZone.loadSections);
    }
    
    public MoonSnailShell GetThisMoonSnailShell()
    {       
        return LevelDirector.instance.levelManagers[0].moonSnailShells[index];
    }
    
    public IEnumerator TeleportToShell()
    {
        if (LevelDirector.instance == null)
        {
            nick.mode();
            yield break;
        }
        
        // Reads the director's loadedMoonSnailShell list, not the level manager list used by
        // GetThisMoonSnailShell; a null entry ends the coroutine without teleporting.
        MoonSnailShell goal = LevelDirector.instance.loadedMoonSnailShell[index];

        if (goal != null)
        {
            // Activation runs only while the animator's On flag is false, so a shell that is
            // already on goes straight to the wait.
            if (goal.anim.GetBool("On") == false)
            {
                yield return goal.ActivateIEnum();
            }
            yield return new WaitForSeconds(0.25f);
            yield return goal.TeleportHere();
        }
    }
    
    public bool IsThisInTheLevel()
    {
        return CrabFile.current.locationData.currentLevel == dest;
    }
}
