using System.Collections;
using UnityEngine;

/// <summary>
/// Destroys the object if u finished the loan shark sequence where u get stealthy shell.
/// </summary>
public class DestroyIfFinishedLoanSharkSequence : MonoBehaviour
{
    public GameObject FirstLoanShark;

    /// <summary>
    /// Runs on every enable, so the object is removed as soon as it is enabled after the sequence
    /// is finished.
    /// </summary>
    private void OnEnable()
    {
        // Destroy if loan shark sequence finished
        if (CrabFile.current.progressData[ProgressData.ShallowsProgress.FinishedLoanSharkSequence].unlocked)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Waits for running dialogue to finish, then one more second, before showing the shark and
    /// giving back drop-shell and jump.
    /// </summary>
    private IEnumerator SpawnLoanShark()
    {
        while (DialogueManager.instance.playingDialogue)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        FirstLoanShark.gameObject.SetActive(true);
        Player.singlePlayer.dropShellBlocked = false;
        Player.singlePlayer.jumpBlocked = false;
    }

    private void EnableLoanShark()
    {
        StartCoroutine(SpawnLoanShark());
    }
}
