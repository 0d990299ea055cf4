// Stand-in for UnityEngine.EventSystems: EventSystem, BaseEventData / PointerEventData and EventTrigger. No raycasts:
// the host's drag command calls EventTrigger.Fire on the dragged object with the pointer's screen position.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public int pixelDragThreshold = 10;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>Screen position of the pointer (screen = world here).</summary>
        public Vector2 position;
        /// <summary>The camera of the canvas that was pressed; EventTrigger.Fire supplies the screen camera when unset.</summary>
        public Camera pressEventCamera { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public enum EventTriggerType { PointerDown, PointerUp, Drag }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> m_Delegates;
        public List<Entry> triggers { get => m_Delegates ?? (m_Delegates = new List<Entry>()); set => m_Delegates = value; }

        /// <summary>For the host: delivers a pointer event of that type to the matching entries, only while the
        /// trigger is active and enabled, as the event system would (an exception is logged and ends that event).
        /// Returns whether it was delivered.</summary>
        public bool Fire(EventTriggerType type, PointerEventData data)
        {
            if (!isActiveAndEnabled) return false;
            if (data.pressEventCamera == null) data.pressEventCamera = Camera.s_screen;
            try
            {
                foreach (Entry e in triggers.ToArray())
                    if (e.eventID == type && e.callback != null) e.callback.Invoke(data);
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }
}
