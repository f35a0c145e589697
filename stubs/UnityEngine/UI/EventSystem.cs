// Stand-in for Unity's UnityEngine.EventSystems base types (UIBehaviour, EventSystem, BaseEventData,
// PointerEventData, the handler interfaces): here the host delivers pointer events by calling the
// handlers itself, so the EventSystem only keeps track of the current instance.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>True when the component is enabled and its object active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    /// <summary>The scene's event system; the first enabled one becomes <see cref="current"/>.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected virtual void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            button = InputButton.Left;
        }

        /// <summary>The mouse button of the event; only the left one clicks a Button.</summary>
        public InputButton button { get; set; }

        /// <summary>Screen position of the pointer in pixels from the bottom left.</summary>
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
