/*
 * Editor-created asset that holds one Level1 and one Level2 value.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Game Data/QuestTracker")]
public class QuestTracker : ScriptableObject
{
	public Level1 level1;
	public Level2 level2;
}
