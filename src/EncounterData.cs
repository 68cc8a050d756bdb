/*
 * Asset listing an encounter's enemies with their placement, starting state and drops.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "newEncounterData", menuName = "Game Data/EncounterData")]
public class EncounterData : ScriptableObject
{
	[System.Serializable]
	public class Spawn
	{
		public Enemy enemy;
		public Vector3 position;
		public Vector3 eulerRotation;
		public EnemyState startingState;
		public GameObject[] dropsOnDeath;
		public bool hideOnStart;

		public Spawn(Enemy prefab)
		{
			this.enemy = prefab;
			this.position = Vector3.zero;
			this.eulerRotation = Vector3.zero;
		}

		public void SetTransform(Transform obj)
		{
			// Stores the local position but the world rotation.
			position = obj.localPosition;
			eulerRotation = obj.eulerAngles;
		}
	}

	[SerializeField] public List<Spawn> spawns = new List<Spawn>();
	public string displayName;
	[TextArea(2, 5)] public string description;

	public void SpawnSelection(Transform p)
	{
		foreach (Spawn s in spawns)
		{
			// Each enemy is parented under p and then moved to its origin, so all spawns share p's
			// position; the stored position, rotation, state and drops are not used here.
			GameObject g = GameObject.Instantiate(s.enemy.gameObject, p, true);
			g.transform.localPosition = Vector3.zero;
		}
	}
}
