using UnityEngine;

/// <summary>
/// A sardine driven by SardineUserController: the turn and move calls fire animator triggers,
/// and Move swims it forward and turns it each frame.
/// </summary>
public class SardineCharacter : MonoBehaviour
{
    public float forwardSpeed = 2f;
    public float turnSpeed = 90f;

    private Animator sardineAnimator;

    private void Start()
    {
        sardineAnimator = GetComponent<Animator>();
    }

    public void TurnRight()
    {
        SetTrigger("TurnRight");
    }

    public void TurnLeft()
    {
        SetTrigger("TurnLeft");
    }

    public void TurnDown()
    {
        SetTrigger("TurnDown");
    }

    public void TurnUp()
    {
        SetTrigger("TurnUp");
    }

    public void MoveForward()
    {
        SetTrigger("MoveForward");
    }

    /// <summary>
    /// v swims forward or back, h turns about the vertical axis; both range -1 to 1.
    /// </summary>
    public void Move(float v, float h)
    {
        if (sardineAnimator)
        {
            sardineAnimator.SetFloat("Forward", v);
            sardineAnimator.SetFloat("Turn", h);
        }
        transform.Rotate(0f, h * turnSpeed * Time.deltaTime, 0f);
        transform.position += transform.forward * (v * forwardSpeed * Time.deltaTime);
    }

    private void SetTrigger(string trigger)
    {
        if (sardineAnimator)
        {
            sardineAnimator.SetTrigger(trigger);
        }
    }
}
