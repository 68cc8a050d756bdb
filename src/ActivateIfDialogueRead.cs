/*
 * Enables every component in activateIfRead and disables every one in deactivateIfRead once the
 * story path in index has a visit count above zero, and does the reverse otherwise; the passed
 * progress data is not used.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateIfDialogueRead : ProgressReaderBase
{
    public string index;
    public List<MonoBehaviour> activateIfRead;
    public List<MonoBehaviour> deactivateIfRead;

    public override void UpdateState(ProgressData data) {
        var read = DialogueManager.story.state.VisitCountAtPathString(index) > 0;
        foreach (var item in activateIfRead) {
            item.enabled = read;
        }

        foreach (var item in deactivateIfRead) {
            item.enabled = !read;
        }
    }
}
