/*
 * Interacting plays a chatter line instead of wearing or swapping the shell.
 */
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

public class SnailShell : Shell
{
    public override void Interact()
    {
        DialogueManager.instance.StartChatter("ShellTooSmall");
    }
}
