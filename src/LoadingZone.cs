/*
 * Invisible trigger that asks the first level manager to activate its own section plus any extra
 * loadSections when the player walks in. Entry is ignored while the player is dead or kinematic, a
 * level is loading, no-clip is on, or dialogue is playing. Repeat entries are blocked for half a
 * second. Nothing is activated when the director loads whole levels.
 */
using System.Collections;
using System.Collections.Generic;
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

public class LoadingZone : MonoBehaviour
{
    [InfoBox("SectionIndex: What LevelData Section this zone owns and will load", EInfoBoxType.Normal)]
    public int sectionIndex;
    [InfoBox("LoadSections: Extra sections this zone can load. SectionIndex is loaded by default", EInfoBoxType.Normal)]
    public int[] loadSections;
    private bool triggered = false;

    [Button]
    public void ZoneEntered()
    {
        // Returns quietly when no director exists or it is inactive in the hierarchy.
        if (LevelDirector.instance == null || !LevelDirector.instance.gameObject.activeInHierarchy) { return; }
        if (!LevelDirector.instance.isLoading && !DialogueManager.instance.playingScene)
        {
            SetZoneSectionActive();

        }
    }
    [Button]
    public void SetZoneSectionActive()
    {
        
        if (!LevelDirector.instance.LoadWholeLevel)
        {
            LevelDirector.instance.levelManagers[0].SetSectionActive(sectionIndex, loadSections);
        }
    }
    public IEnumerator SetZoneSectionActiveRoutine()
    {
        
        if (!LevelDirector.instance.LoadWholeLevel)
        {
            // Yielding the manager's routine lets a caller wait until the sections have finished
            // activating.
            yield return LevelDirector.instance.levelManagers[0].SetSectionActiveRoutine(sectionIndex, loadSections);
        }
            
    }
    void Awake()
    {
        GetComponent<Renderer>().enabled = false;
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !Player.singlePlayer.dead && !Player.singlePlayer.rb.isKinematic && !triggered && !LevelDirector.instance.isLoading)
        {
            if (DebugSettings.settings.noClipActive) { return; }
            triggered = true;
            Invoke("ResetTriggered", 0.5f);
            this.ZoneEntered();
        };
    }
    public void ResetTriggered()
    {
        triggered = false;
    }

    public int[] GetSections() { return loadSections; }
}
