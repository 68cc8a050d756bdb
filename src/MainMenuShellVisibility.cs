/*
 * Holds the main menu shells and steps through a save menu's loaded files.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
 public class MainMenuShellVisibility : MonoBehaviour
{
    public MainMenuShell[] shells;

    public void UpdateVisibility(SaveMenu saveMenu)
    {
        for (var i = 0; i < saveMenu.loadedFiles.Count; i++)
        {
        }
    }
}
