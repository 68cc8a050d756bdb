// Stand-in for Unity's animation assets (UnityEngine.RuntimeAnimatorController, AnimatorOverrideController, AnimationClip, AnimationEvent, StateMachineBehaviour): clips are names and lengths; a controller maps state names to their clips and behaviours.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A controller here holds only a clip list and state-to-behaviour pairs, with no states of its
    /// own; a state's length is that of the clip with its name.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] clips = new AnimationClip[0];
        List<string> behaviourStates = new List<string>();
        List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public AnimationClip[] animationClips
        {
            get => (AnimationClip[])clips.Clone();
            // Unity's animationClips has no setter; clips come from the controller asset.
            set => clips = value != null ? (AnimationClip[])value.Clone() : new AnimationClip[0];
        }

        internal IEnumerable<StateMachineBehaviour> BehavioursOf(string stateName)
        {
            for (int i = 0; i < behaviours.Count; i++)
                if (behaviourStates[i] == stateName && behaviours[i] != null) yield return behaviours[i];
        }

        // The length of the clip named as the state, else the one second of an empty state.
        internal float LengthOf(string stateName)
        {
            foreach (AnimationClip clip in clips)
                if (clip != null && clip.name == stateName) return clip.length;
            return 1f;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AnimationEvent
    {
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
