/*
 * Inspector-authored menu entry giving its text, a slot from 0 to 2, and the stowaway size it
 * sets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PassengerTrainingData", menuName = "Game Data/PassengerTrainingData", order = 0)]
public class PassengerTrainingMenuData : ScriptableObject
{
    public string displayName;
    [TextArea(2,5)]
    public string description;
    [Range(0,2)]
    public int slot;
    public StowawaySize sizeToSet;
}
