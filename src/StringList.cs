/*
 * Holds a list of strings on a GameObject, editable in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class StringList : MonoBehaviour {
    public List<string> stringList;
}
