/*
 * A component with no members, so it carries no behavior or data.
 */
using UnityEngine;

public class ReadMe : MonoBehaviour
{
}
