using UnityEngine;

public class SandTrap : MonoBehaviour
{
    public GameObject trapDoor;
    public GameObject Sand1;
    public GameObject Sand2;
    public Encounter encounter; //encounter to kick off
    bool trapActivated = false;

    //spring the trap once when the player steps on this sand
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !trapActivated)
        {
            // Set before the delay so repeated entries during the wait cannot spring it twice.
            trapActivated = true;
            CameraController.instance.Shake(2.0f);
            AudioManager.PlayOneShot("Environment/SandtrapRumble", transform.position);
            // Invoke looks Trap up by name, so renaming the method silently stops the trap.
            Invoke("Trap", 0.5f); //wait a moment to let the player think they're safe
        }
    }

    //start the assigned encounter and move the trap doors
    void Trap()
    {
        // The encounter starts before the trap door is hidden and the sand shown.
        encounter.StartEncounter();
        trapDoor.SetActive(false);
        Sand1.SetActive(true);
        Sand2.SetActive(true);
        CameraController.instance.Shake(5.0f);
        AudioManager.PlayOneShot("Environment/Sandtrap", transform.position);
    }
}
