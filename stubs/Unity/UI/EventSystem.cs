// Stand-in for the Unity engine: UnityEngine.EventSystems (EventSystem, pointer event data, pointer enter/exit interfaces, UIBehaviour).
using UnityEngine;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public class UIBehaviour : MonoBehaviour { }

    /// <summary>
    /// Keeps the selected object. <see cref="current"/> is the last enabled EventSystem (the host may
    /// also set it). The typed commands send pointer events to objects directly, so the pointer is
    /// never over the UI.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        public bool IsPointerOverGameObject() => false;

        protected virtual void OnEnable() { current = this; }
        protected virtual void OnDisable() { if (current == this) current = null; }
    }

    public class PointerEventData { }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
