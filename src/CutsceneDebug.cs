/*
 * Each frame, copies a sibling PlayableDirector's state and its graph's root playable speed into
 * read-only inspector fields for watching a cutscene.
 */
using UnityEngine;
using UnityEngine.Playables;
using NaughtyAttributes;

public class CutsceneDebug : MonoBehaviour
{
    [ReadOnly] public PlayableDirector director;
    [ReadOnly] public PlayState directorState;
    [ReadOnly] public double directorSpeed;

    void Awake()
    {
        director = GetComponent<PlayableDirector>();
    }
    void Update()
    {
        // Speed is read from root playable 0 of the director's graph, not from the director.
        directorSpeed = director.playableGraph.GetRootPlayable(0).GetSpeed();
        directorState = director.state;
    }
}
