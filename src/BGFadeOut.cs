/*
 * Sets an audio parameter from a player trigger volume: entering sets it to 1 and leaving sets it
 * to 0.
 */
using UnityEngine;

public class BGFadeOut : MonoBehaviour
{

    public string parameter;
    /// <summary>
    /// Blocks a repeated enter or exit from resending the same value; the public fade methods
    /// update it too.
    /// </summary>
    public bool isPlayerIn;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && isPlayerIn == false)
        {
            FadeMusicOut();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") && isPlayerIn == true)
        {
            FadeMusicIn();
        }
    }
    public void FadeMusicOut()
    {
        AudioManager.SetParameter(parameter, 1);
        isPlayerIn = true;
    }
    public void FadeMusicIn()
    {
        AudioManager.SetParameter(parameter, 0);
        isPlayerIn = false;
    }
}
