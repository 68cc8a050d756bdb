// Stand-in for Rewired's controllers and controller maps (Controller, Keyboard, Joystick, ControllerType, ControllerMap, ActionElementMap).
using System;
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// Controller and map holders; the ActionElementMap and ControllerMap values cannot be set, so
    /// each reads as its default, unlike Rewired, which fills them from its configured maps.
    /// </summary>
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public enum ControllerElementType
    {
        Axis,
        Button
    }

    public abstract class Controller
    {
        public string name { get; }
        public string hardwareName { get; }
        public string hardwareIdentifier { get; }
        public Guid hardwareTypeGuid { get; }

        protected Controller(string name, string hardwareName, string hardwareIdentifier, Guid hardwareTypeGuid)
        {
            this.name = name;
            this.hardwareName = hardwareName;
            this.hardwareIdentifier = hardwareIdentifier;
            this.hardwareTypeGuid = hardwareTypeGuid;
        }
    }

    public sealed class Keyboard : Controller
    {
        public Keyboard() : base("Keyboard", "Keyboard", "Keyboard", Guid.Empty) { }
    }

    public sealed class Joystick : Controller
    {
        public Joystick(string name, string hardwareName, string hardwareIdentifier, Guid hardwareTypeGuid)
            : base(name, hardwareName, hardwareIdentifier, hardwareTypeGuid) { }
    }

    public sealed class ActionElementMap
    {
        public int actionId { get; }
        public string actionName { get; }
        public ControllerElementType elementType { get; }
        public string elementIdentifierName { get; }
        public int elementIndex { get; }
    }

    public sealed class ControllerMap
    {
        public ControllerType controllerType { get; }
        public int controllerId { get; }
        public string categoryName { get; }
        public bool enabled { get; set; } = true;
        public List<ActionElementMap> elementMaps { get; } = new List<ActionElementMap>();
    }
}
