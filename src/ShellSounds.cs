/*
 * Asset holding two event name strings for a shell's block and break sounds.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(menuName = "Game Data/Shell Sounds")]
public class ShellSounds : ScriptableObject
{
    public string blockEvent;
    public string breakEvent;

}
