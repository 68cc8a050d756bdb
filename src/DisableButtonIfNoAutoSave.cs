/*
 * Each time it is enabled, the selectable is made interactable only when auto-save is allowed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableButtonIfNoAutoSave : MonoBehaviour
{
  public Selectable selectable;

  private void OnEnable() => this.selectable.interactable = GameManager.instance.canAutoSave;
}
