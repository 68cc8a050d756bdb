// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Toggle, Slider, Navigation, ColorBlock): values, events and selection, nothing drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            /// <summary>
            /// Only Explicit is declared; Unity's enum also has None, Horizontal, Vertical and
            /// Automatic. A default Navigation here has mode 0, which is Unity's None, whereas
            /// Unity gives a Selectable Automatic navigation by default.
            /// </summary>
            Explicit = 4
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color disabledColor { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;

        public Animator animator => GetComponent<Animator>();

        public ColorBlock colors { get; set; } = new ColorBlock
        {
            normalColor = Color.white,
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5f)
        };

        public Navigation navigation { get; set; }

        /// <summary>
        /// Selecting changes nothing here; Unity's Selectable runs its state transition on select
        /// and deselect.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool isOnValue;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => isOnValue;
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        float valueField;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        public virtual float value
        {
            get => valueField;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (valueField == v) return;
                valueField = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
