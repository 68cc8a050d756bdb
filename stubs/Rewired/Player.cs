// Stand-in for Rewired's Player: action values set through Press/Release/Tap/SetAxis; buttons, axes and map enabling answer from them.
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// Action states come from Press, Release, Tap and SetAxis rather than from devices, and
    /// queries answer only while the action's maps allow it; EndFrame clears the one-frame down and
    /// up flags and releases taps.
    /// </summary>
    public class Player
    {
        sealed class ActionState
        {
            public float value;
            public bool down, up, negativeDown, negativeUp, tapped;
        }

        readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();
        readonly float[] vibration = new float[2];

        public int id { get; }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        internal Player(int id)
        {
            this.id = id;
        }

        public void Press(string actionName) => SetAxis(actionName, 1f);

        public void Release(string actionName) => SetAxis(actionName, 0f);

        public void Tap(string actionName)
        {
            Press(actionName);
            State(actionName).tapped = true;
        }

        public void SetAxis(string actionName, float value)
        {
            var s = State(actionName);
            if (controllers.lastActive == null) controllers.lastActive = new Keyboard();
            float old = s.value;
            s.value = value;
            s.tapped = false;
            if (old <= 0f && value > 0f) s.down = true;
            if (old > 0f && value <= 0f) s.up = true;
            if (old >= 0f && value < 0f) s.negativeDown = true;
            if (old < 0f && value >= 0f) s.negativeUp = true;
        }

        public bool GetButton(string actionName) => Active(actionName, out var s) && s.value > 0f;

        public bool GetButtonDown(string actionName) => Active(actionName, out var s) && s.down && s.value > 0f;

        public bool GetButtonUp(string actionName) => Active(actionName, out var s) && s.up;

        public bool GetNegativeButtonDown(string actionName) => Active(actionName, out var s) && s.negativeDown && s.value < 0f;

        public float GetAxis(string actionName) => Active(actionName, out var s) ? s.value : 0f;

        /// <summary>
        /// Levels are stored and clamped but reach no controller, unlike Rewired, which sends them
        /// to the player's joysticks.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel) => vibration[motorIndex] = motorLevel < 0f ? 0f : motorLevel > 1f ? 1f : motorLevel;

        public void StopVibration()
        {
            for (int i = 0; i < vibration.Length; i++) vibration[i] = 0f;
        }

        ActionState State(string actionName)
        {
            if (!actions.TryGetValue(actionName, out var s)) actions[actionName] = s = new ActionState();
            return s;
        }

        bool Active(string actionName, out ActionState s)
        {
            return actions.TryGetValue(actionName, out s) && controllers.maps.IsActionEnabled(actionName);
        }

        internal void EndFrame()
        {
            foreach (var pair in actions)
            {
                var s = pair.Value;
                s.down = s.up = s.negativeDown = s.negativeUp = false;
            }
            foreach (var pair in actions)
                if (pair.Value.tapped) SetAxis(pair.Key, 0f);
        }

        public sealed class ControllerHelper
        {
            public MapHelper maps { get; } = new MapHelper();
            internal Controller lastActive;

            internal ControllerHelper() { }

            public Controller GetLastActiveController() => lastActive;

            public sealed class MapHelper
            {
                readonly List<ControllerMap> list = new List<ControllerMap>();

                internal MapHelper() { }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    foreach (var map in list)
                        if (map.categoryName == categoryName) map.enabled = state;
                }

                public ActionElementMap GetFirstButtonMapWithAction(ControllerType controllerType, int actionId) =>
                    Find(controllerType, -1, actionId, ControllerElementType.Button);

                public ActionElementMap GetFirstButtonMapWithAction(ControllerType controllerType, int controllerId, int actionId) =>
                    Find(controllerType, controllerId, actionId, ControllerElementType.Button);

                public ActionElementMap GetFirstAxisMapWithAction(ControllerType controllerType, int actionId) =>
                    Find(controllerType, -1, actionId, ControllerElementType.Axis);

                ActionElementMap Find(ControllerType controllerType, int controllerId, int actionId, ControllerElementType elementType)
                {
                    foreach (var map in list)
                    {
                        if (map.controllerType != controllerType || (controllerId >= 0 && map.controllerId != controllerId)) continue;
                        foreach (var element in map.elementMaps)
                            if (element.actionId == actionId && element.elementType == elementType) return element;
                    }
                    return null;
                }

                internal bool IsActionEnabled(string actionName)
                {
                    bool mapped = false;
                    foreach (var map in list)
                    {
                        foreach (var element in map.elementMaps)
                        {
                            if (element.actionName != actionName) continue;
                            if (map.enabled) return true;
                            mapped = true;
                        }
                    }
                    return !mapped;
                }
            }
        }
    }
}
