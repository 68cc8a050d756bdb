/*
 * Empty settings asset creatable from the Game Data asset menu.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(menuName="Game Data/Settings Files/Extra Player Stats")]
public class ExtraPlayerStats : ScriptableObject
{
}
