/*
 * Attaches a free-text description to an Animator state, edited in a multi-line text area.
 */
using UnityEngine;

public class StateMachineNotes : StateMachineBehaviour
{
    [TextArea(15, 20)]
    public string Description = "";
}
