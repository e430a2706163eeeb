// Stand-in for UnityEngine.EventSystems (Unity cannot be had here): UIBehaviour, the EventSystem with its current instance and
// selection, the pointer event data and the drag/drop/click handler interfaces. No pointer is tracked: the host says whether it is over UI.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        static EventSystem() => Host.OnReset(() => { systems.Clear(); pointerOverGameObject = false; });

        // Not Unity API: set by the host when its pointer is over a UI object.
        public static bool pointerOverGameObject;

        public static EventSystem current { get { systems.RemoveAll(s => !s); return systems.Count > 0 ? systems[0] : null; } }

        GameObject selected;
        public GameObject currentSelectedGameObject => selected;
        public void SetSelectedGameObject(GameObject go) => selected = go;

        public bool IsPointerOverGameObject() => pointerOverGameObject;

        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() => systems.Remove(this);
    }

    public class BaseEventData
    {
        readonly EventSystem eventSystem;
        GameObject selected;
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get => eventSystem ? eventSystem.currentSelectedGameObject : selected;
            set { if (eventSystem) eventSystem.SetSelectedGameObject(value); else selected = value; }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerDrag { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
