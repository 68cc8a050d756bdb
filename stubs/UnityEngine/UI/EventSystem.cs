// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, handler interfaces): selection really sends OnSelect/OnDeselect.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// 39: The event system argument is dropped in this stub; Unity's BaseEventData keeps it and
    /// reads the current input module from it.
    /// </summary>
    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem()
        {
            EngineLoop.onReset += () => systems.Clear();
        }

        GameObject selected;

        public GameObject firstSelectedGameObject { get; set; }

        public bool alreadySelecting { get; private set; }

        public GameObject currentSelectedGameObject => selected;

        void OnEnable()
        {
            if (!systems.Contains(this)) systems.Add(this);
        }

        void OnDisable()
        {
            systems.Remove(this);
        }

        void Start()
        {
            if (selected == null && firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            try
            {
                if (selected == this.selected) return;
                GameObject old = this.selected;
                Send<IDeselectHandler>(old, h => h.OnDeselect(pointer));
                this.selected = selected;
                Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        // Every enabled handler of an active object gets the event; an exception in one is logged.
        internal static void Send<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
