// Stand-in for Unity's UnityEngine.Playables (PlayableDirector, PlayState, PlayableGraph, Playable): the director's play state and time are kept and time advances while playing; there is no timeline asset, so nothing is driven.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Directors register themselves when constructed. Each EngineLoop update drops destroyed
    /// directors and advances time only for those that are playing, active and enabled and in a
    /// scene, by Time.deltaTime times graphSpeed, which is what GetSpeed reports.
    /// </summary>
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public struct Playable
    {
        readonly PlayableDirector director;

        internal Playable(PlayableDirector director)
        {
            this.director = director;
        }

        public double GetSpeed() => director != null ? director.graphSpeed : 0.0;
    }

    public struct PlayableGraph
    {
        readonly PlayableDirector director;

        internal PlayableGraph(PlayableDirector director)
        {
            this.director = director;
        }

        public Playable GetRootPlayable(int index) => new Playable(director);
    }

    public class PlayableDirector : Behaviour
    {
        static readonly List<PlayableDirector> directors = new List<PlayableDirector>();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onUpdate += Advance;
            EngineLoop.onReset += () => directors.Clear();
        }

        PlayState stateValue = PlayState.Paused;
        double timeValue;
        internal double graphSpeed = 1.0;

        public PlayableDirector()
        {
            directors.Add(this);
        }

        public PlayState state => stateValue;

        public PlayableGraph playableGraph => new PlayableGraph(this);

        public void Play()
        {
            stateValue = PlayState.Playing;
        }

        static void Advance()
        {
            directors.RemoveAll(d => d.isDestroyed);
            foreach (PlayableDirector d in directors.ToArray())
                if (d.stateValue == PlayState.Playing && d.isActiveAndEnabled && d.gameObjectRef.sceneData != null)
                    d.timeValue += Time.deltaTime * d.graphSpeed;
        }
    }
}
