/*
 * Holds a single inspector-editable integer, highestLOD, and has no behaviour of its own.
 */
using UnityEngine;

public class TeltavexLODHighestLOD : MonoBehaviour
{
	public int highestLOD;
}
