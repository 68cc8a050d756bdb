/*
 * Shows this object only when the player's shell state matches activeWhenShelled. This is checked
 * on enable and on each shell-equip event, where a null shell counts as unshelled. It listens from
 * Awake to OnDestroy, so it also listens while inactive.
 */
using UnityEngine;

public class ToggleBasedOnShell : MonoBehaviour
{
    public bool activeWhenShelled;

    private void Awake()
    {
        GameManager.events.OnShellEquipped += UpdateStatus;
    }

    private void OnEnable()
    {
        gameObject.SetActive(Player.singlePlayer.HasEquippedShell == activeWhenShelled);
    }

    private void OnDestroy()
    {
        GameManager.events.OnShellEquipped -= UpdateStatus;
    }

    private void UpdateStatus(Shell s)
    {
        gameObject.SetActive((s != null) == activeWhenShelled);
    }
}
