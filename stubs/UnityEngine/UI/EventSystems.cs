// Stand-in of Unity's UnityEngine.EventSystems: the event system's selection (with deselect events), pointer event data and handler interfaces; no pointer input.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        [NonSerialized] GameObject m_Selected;

        public static EventSystem current { get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; } }
        void OnEnable() => systems.Add(this);
        void OnDisable() => systems.Remove(this);

        public GameObject currentSelectedGameObject => m_Selected;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == m_Selected) return;
            var old = m_Selected;
            if (old != null && old.activeInHierarchy)
                foreach (var h in old.GetComponents<IDeselectHandler>())
                    if (!(h is Behaviour b) || b.isActiveAndEnabled)
                        try { h.OnDeselect(new BaseEventData(this)); } catch (Exception e) { Debug.LogException(e); }
            // Only deselect events go out: unlike Unity, the newly selected object gets no
            // OnSelect call.
            m_Selected = selected;
        }

        // No pointer exists on this machine, so nothing is under it.
        public bool IsPointerOverGameObject() => false;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored, unlike Unity, whose event data keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
}
