// Stands in for UnityEngine.UI's Selectable, Button, InputField and Navigation (state only; nothing is drawn).
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial struct Navigation
    {
        /// <summary>
        /// This stub lacks Unity's None, Horizontal and Vertical modes; the two values kept match
        /// Unity's numbers.
        /// </summary>
        public enum Mode
        {
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation
        {
            get
            {
                Navigation nav = new Navigation();
                nav.mode = Mode.Automatic;
                return nav;
            }
        }
    }

    public partial class Selectable : UIBehaviour, IPointerExitHandler
    {
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        /// <summary>
        /// Unity also turns interaction off through parent CanvasGroups; this stub looks only at
        /// interactable.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return interactable;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        public partial class ButtonClickedEvent : UnityEvent
        {
        }

        // Kept outside the object's fields so that, as in Unity, Instantiate does not copy listeners added at run time.
        static readonly ConditionalWeakTable<Button, ButtonClickedEvent> clickEvents = new ConditionalWeakTable<Button, ButtonClickedEvent>();

        public ButtonClickedEvent onClick
        {
            get { return clickEvents.GetValue(this, b => new ButtonClickedEvent()); }
            set { clickEvents.AddOrUpdate(this, value); }
        }

        // A click on an active, interactable button invokes onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity also ignores clicks that are not of the left button; this stub makes no such
            // check.
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }

    public partial class InputField : Selectable
    {
    }
}
