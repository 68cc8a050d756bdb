/*
 * Drives a SardineCharacter on the same object. Dev keys give single turn or move commands, and
 * the two input axes feed continuous movement every frame.
 */
using UnityEngine;

public class SardineUserController : MonoBehaviour
{
    private SardineCharacter sardineCharacter;

    private void Start()
    {
        sardineCharacter = GetComponent<SardineCharacter>();
    }

    private void Update()
    {
        if (GameManager.DevKeyDown(KeyCode.K))
        {
            sardineCharacter.TurnRight();
        }

        if (GameManager.DevKeyDown(KeyCode.H))
        {
            sardineCharacter.TurnLeft();
        }

        if (GameManager.DevKeyDown(KeyCode.M))
        {
            sardineCharacter.TurnDown();
        }

        if (GameManager.DevKeyDown(KeyCode.J))
        {
            sardineCharacter.MoveForward();
        }

        if (GameManager.DevKeyDown(KeyCode.U))
        {
            sardineCharacter.TurnUp();
        }

        var horizontal = Input.GetAxis("Horizontal");
        var vertical = Input.GetAxis("Vertical");

        // Passes the vertical axis first and the horizontal axis second.
        sardineCharacter.Move(vertical, horizontal);
    }
}
