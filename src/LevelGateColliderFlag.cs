/*
 * Invisible trigger that fires GateActivated when a Player-tagged collider leaves it. Its renderer
 * is switched off on Awake, so it only acts as a volume.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class LevelGateColliderFlag : MonoBehaviour
{
    public UnityEvent GateActivated;

    private void Awake()
    {
        GetComponent<Renderer>().enabled = false;
    }
    private void OnTriggerEnter(Collider other)
    {
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GateActivated.Invoke();
        }
    }
    public void SceneTransfer(Collider collider) {
    }
}
