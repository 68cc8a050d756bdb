/*
 * Declares a Unity component whose per-frame Update callback has an empty body.
 */
using UnityEngine;

public class GameOverScreen : MonoBehaviour {
    void Update()
    {

    }
}
