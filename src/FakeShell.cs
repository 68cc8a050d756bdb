/*
 * Shell whose interaction fires its configured event, then destroys the object.
 */
using UnityEngine;
using UnityEngine.Events;

public class FakeShell : Shell
{
    public UnityEvent OnInteract;

    public override void Interact()
    {
        OnInteract.Invoke();
        Destroy(gameObject);
    }
}
