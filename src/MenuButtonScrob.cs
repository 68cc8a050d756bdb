/*
 * Empty ScriptableObject type with no fields or behaviour of its own.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FILENAME", menuName = "MENUNAME", order = 0)]
public class MenuButtonScrob : ScriptableObject
{

}
