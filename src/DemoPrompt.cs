/*
 * Holds prompt text for a trigger volume; its enter and exit handlers only look up a Player in the
 * collider's parents.
 */
using UnityEngine;

[SelectionBase]
public class DemoPrompt : MonoBehaviour
{
    [TextArea]
    public string text;

    void OnTriggerEnter(Collider coll)
    {
        Player p = coll.GetComponentInParent<Player>();
    }

    void OnTriggerExit(Collider coll)
    {
        Player p = coll.GetComponentInParent<Player>();
    }
}
