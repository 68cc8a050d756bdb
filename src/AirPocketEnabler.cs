/*
 * Starts hidden and stays subscribed while inactive, showing its object only when the air-pocket
 * event's flag equals activeInAirPocket.
 */
using UnityEngine;

public class AirPocketEnabler : MonoBehaviour
{
    public bool activeInAirPocket = false;

    void Awake()
    {
        gameObject.SetActive(false);
        GameManager.events.OnAirPocket += Activate;
    }

    private void OnDestroy()
    {
        GameManager.events.OnAirPocket -= Activate;
    }

    void Activate(bool inAirPocket)
    {
        gameObject.SetActive(activeInAirPocket == inAirPocket);
    }
}
