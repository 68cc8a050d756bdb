// Stand-in for Unity's UnityEngine.Animator and its state types: parameters and the played state per layer are kept and time advances each frame; there are no clips or transitions, so a state plays until another is played; state behaviours of the controller get enter, update and exit.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Only the enum values the scripts use exist. Parameters and layers come into being when first
    /// used, not from the controller, and the engine loop's update or fixed step advances each
    /// Animator in a scene according to its updateMode.
    /// </summary>
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public sealed class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal int fullHash;
        internal int shortHash;
        internal float time;
        internal float stateLength;

        // The short name, or the full path ("Layer.State").
        public bool IsName(string name)
        {
            if (stateName == null || name == null) return false;
            return name == stateName || name.EndsWith("." + stateName, StringComparison.Ordinal);
        }

        public int fullPathHash => fullHash;
    }

    public class Animator : Behaviour
    {
        sealed class Parameter
        {
            internal string name;
            internal AnimatorControllerParameterType type;
            internal float floatValue;
            internal int intValue;
            internal bool boolValue;
        }

        sealed class Layer
        {
            internal string state;
            internal float time;
            internal float weight;
            internal bool entered;
            internal bool hasPendingExit;
            internal AnimatorStateInfo pendingExit;
        }

        // Parameters, layer states and behaviour copies live only while this instance does: Unity keeps them at
        // runtime only, so a copy made by Instantiate starts fresh.
        sealed class Runtime
        {
            internal readonly Dictionary<int, Parameter> parameters = new Dictionary<int, Parameter>();
            internal readonly List<int> parameterOrder = new List<int>();
            internal readonly List<Layer> layers = new List<Layer>();
            internal readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> behaviours = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>(ReferenceEqualityComparer.Instance);
            internal bool playback;
        }

        static readonly List<Animator> animators = new List<Animator>();
        static readonly ConditionalWeakTable<Animator, Runtime> runtimes = new ConditionalWeakTable<Animator, Runtime>();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onUpdate += () => Tick(false);
            EngineLoop.onFixedStep += () => Tick(true);
            EngineLoop.onReset += () => animators.Clear();
        }

        RuntimeAnimatorController controller;
        float speedValue = 1f;
        AnimatorUpdateMode updateModeValue = AnimatorUpdateMode.Normal;
        /// <summary>
        /// cullingMode is only stored; no Animator is culled here.
        /// </summary>
        AnimatorCullingMode cullingModeValue = AnimatorCullingMode.AlwaysAnimate;

        public Animator()
        {
            animators.Add(this);
        }

        Runtime runtime => runtimes.GetValue(this, _ => new Runtime());

        public static int StringToHash(string name) => (int)Crc32.Compute(Encoding.UTF8.GetBytes(name ?? ""));

        // A new controller rebinds the Animator: parameters and states start over.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                if (ReferenceEquals(controller, value)) return;
                controller = value;
                runtimes.Remove(this);
            }
        }

        public float speed
        {
            get => speedValue;
            set => speedValue = value;
        }

        public AnimatorUpdateMode updateMode
        {
            get => updateModeValue;
            set => updateModeValue = value;
        }

        public AnimatorCullingMode cullingMode
        {
            get => cullingModeValue;
            set => cullingModeValue = value;
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                Runtime r = runtime;
                AnimatorControllerParameter[] list = new AnimatorControllerParameter[r.parameterOrder.Count];
                for (int i = 0; i < list.Length; i++)
                {
                    Parameter p = r.parameters[r.parameterOrder[i]];
                    list[i] = new AnimatorControllerParameter { name = p.name, type = p.type };
                }
                return list;
            }
        }

        // ---- parameters ----

        Parameter Param(int hash, string name, AnimatorControllerParameterType type)
        {
            Runtime r = runtime;
            if (!r.parameters.TryGetValue(hash, out Parameter p))
            {
                p = new Parameter { name = name ?? "", type = type };
                r.parameters[hash] = p;
                r.parameterOrder.Add(hash);
            }
            else if (string.IsNullOrEmpty(p.name) && name != null) p.name = name;
            return p;
        }

        Parameter Find(int hash) => runtime.parameters.TryGetValue(hash, out Parameter p) ? p : null;

        public void SetFloat(string name, float value) => Param(StringToHash(name), name, AnimatorControllerParameterType.Float).floatValue = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Find(id)?.floatValue ?? 0f;

        public void SetInteger(string name, int value) => Param(StringToHash(name), name, AnimatorControllerParameterType.Int).intValue = value;

        public void SetBool(string name, bool value) => Param(StringToHash(name), name, AnimatorControllerParameterType.Bool).boolValue = value;
        public void SetBool(int id, bool value) => Param(id, null, AnimatorControllerParameterType.Bool).boolValue = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Find(id)?.boolValue ?? false;

        // A trigger stays set until reset: there are no transitions here to consume it.
        public void SetTrigger(string name) => Param(StringToHash(name), name, AnimatorControllerParameterType.Trigger).boolValue = true;
        public void ResetTrigger(string name) => Param(StringToHash(name), name, AnimatorControllerParameterType.Trigger).boolValue = false;

        // ---- layers and states ----

        Layer LayerAt(int index)
        {
            // A layer of -1 plays on the base layer here; Unity then plays the first layer holding
            // the state. Layers past the end are created, each at weight zero except the first.
            if (index < 0) index = 0;
            List<Layer> layers = runtime.layers;
            while (layers.Count <= index) layers.Add(new Layer { weight = layers.Count == 0 ? 1f : 0f });
            return layers[index];
        }

        public void SetLayerWeight(int layerIndex, float weight) => LayerAt(layerIndex).weight = weight;

        public float GetLayerWeight(int layerIndex) => LayerAt(layerIndex).weight;

        // Playing the state that already plays, with no time given, changes nothing.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime)) Enter(layer, stateName, 0f, false);
            else Enter(layer, stateName, normalizedTime * LengthOf(stateName), true);
        }

        /// <summary>
        /// The transition duration is ignored: the state switches at once, with no blend.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => Play(stateName, layer, normalizedTimeOffset);

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
            => Enter(layer, stateName, fixedTimeOffset, true);

        void Enter(int layerIndex, string stateName, float time, bool restart)
        {
            if (stateName == null) return;
            Layer layer = LayerAt(layerIndex);
            if (layer.state == stateName && !restart) return;
            if (layer.entered && !layer.hasPendingExit)
            {
                layer.pendingExit = Info(layerIndex < 0 ? 0 : layerIndex, layer);
                layer.hasPendingExit = true;
            }
            layer.state = stateName;
            layer.time = time;
            layer.entered = false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(layerIndex, LayerAt(layerIndex));

        float LengthOf(string stateName) => controller != null ? controller.LengthOf(stateName) : 1f;

        AnimatorStateInfo Info(int layerIndex, Layer layer)
        {
            if (layer.state == null) return default;
            // Layer names are made up from the index; Unity uses the controller's own layer names.
            string layerName = layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
            return new AnimatorStateInfo
            {
                stateName = layer.state,
                fullHash = StringToHash(layerName + "." + layer.state),
                shortHash = StringToHash(layer.state),
                time = layer.time,
                stateLength = LengthOf(layer.state)
            };
        }

        // ---- time ----

        public void StartPlayback() => runtime.playback = true;

        public void StopPlayback() => runtime.playback = false;

        // Evaluates now, by deltaTime (scaled by speed).
        public void Update(float deltaTime) => Advance(deltaTime * speedValue);

        static void Tick(bool fixedStep)
        {
            animators.RemoveAll(a => a.isDestroyed);
            foreach (Animator a in animators.ToArray())
            {
                if (a.isDestroyed || (a.updateModeValue == AnimatorUpdateMode.AnimatePhysics) != fixedStep) continue;
                // Playback mode only halts these ticks; nothing is recorded or replayed as in
                // Unity.
                if (a.gameObjectRef == null || a.gameObjectRef.sceneData == null || !a.isActiveAndEnabled || a.runtime.playback) continue;
                float dt = fixedStep ? Time.fixedDeltaTime : a.updateModeValue == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                a.Advance(dt * a.speedValue);
            }
        }

        void Advance(float dt)
        {
            List<Layer> layers = runtime.layers;
            for (int i = 0; i < layers.Count && !isDestroyed; i++)
            {
                Layer layer = layers[i];
                if (layer.hasPendingExit)
                {
                    layer.hasPendingExit = false;
                    CallBehaviours(layer.pendingExit, i, 2);
                }
                if (layer.state == null) continue;
                if (!layer.entered)
                {
                    layer.entered = true;
                    CallBehaviours(Info(i, layer), i, 0);
                    if (!layer.entered) continue;
                }
                layer.time += dt;
                CallBehaviours(Info(i, layer), i, 1);
            }
        }

        // 0 enter, 1 update, 2 exit.
        void CallBehaviours(AnimatorStateInfo info, int layerIndex, int call)
        {
            if (controller == null) return;
            List<StateMachineBehaviour> list = new List<StateMachineBehaviour>();
            foreach (StateMachineBehaviour prototype in controller.BehavioursOf(info.stateName))
            {
                Dictionary<StateMachineBehaviour, StateMachineBehaviour> own = runtime.behaviours;
                if (!own.TryGetValue(prototype, out StateMachineBehaviour b) || b == null)
                {
                    b = Instantiate(prototype);
                    own[prototype] = b;
                }
                list.Add(b);
            }
            foreach (StateMachineBehaviour b in list)
            {
                try
                {
                    if (call == 0) b.OnStateEnter(this, info, layerIndex);
                    else if (call == 1) b.OnStateUpdate(this, info, layerIndex);
                    else b.OnStateExit(this, info, layerIndex);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
