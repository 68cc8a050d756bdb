/*
 * Builds the fight club button list. For each test gym enemy prefab, SpawnCapsules appends a
 * one-spawn encounter to the configured encounters. It then creates one button per encounter and
 * makes the first the starting selection. Initialize finds the NPC and the encounter in the scene
 * before base initialization runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FightclubButtonList : PagedButtonList
{
  public List<EncounterData> encounterDatas;
  public NPC_FightClub npc;
  public Encounter testGymEncounter;

  public override void Initialize()
  {
    this.npc = (NPC_FightClub) Object.FindObjectOfType(typeof (NPC_FightClub));
    this.testGymEncounter = Object.FindObjectOfType<Encounter>();
    base.Initialize();
  }

  protected override void SpawnCapsules()
  {
    foreach (Enemy enemyPrefab in TestGymSetup.enemyPrefabs)
    {
      EncounterData instance = ScriptableObject.CreateInstance<EncounterData>();
      instance.spawns.Add(new EncounterData.Spawn(enemyPrefab));
      instance.displayName = enemyPrefab.name;
      instance.name = enemyPrefab.name;
      instance.description = "TEST GYM ONLY";
      this.encounterDatas.Add(instance);
    }
    foreach (EncounterData encounterData in this.encounterDatas)
    {
      ButtonFlag b = Object.Instantiate<ButtonFlag>(this.buttonPrefab);
      b.transform.SetParent(this.transform);
      b.transform.localScale = Vector3.one;
      ((FightClubButtonFlag) b).Initialize(this, encounterData);
      this.listElements.Add(b.GetComponent<Selectable>());
    }
    // With no buttons, no starting selection is set.
    if (this.listElements.Count <= 0)
      return;
    this._startingSelectedObject = this.listElements[0];
  }
}
