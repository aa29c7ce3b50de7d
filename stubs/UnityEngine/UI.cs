// Stands in for Unity's UI: CanvasGroup, the uGUI widgets (UnityEngine.UI) and the EventSystem with its select event (UnityEngine.EventSystems).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>
    /// Button has no onClick event here, unlike Unity, so a click cannot be sent to listeners.
    /// </summary>
    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        float the_value, min_value, max_value = 1f;

        // As in Unity, the value is kept within [minValue, maxValue], also when the limits change.
        public float value
        {
            get { return the_value; }
            // Unlike Unity's Slider, changing the value here invokes no onValueChanged event.
            set { the_value = value < min_value ? min_value : value > max_value ? max_value : value; }
        }

        public float minValue
        {
            get { return min_value; }
            set { min_value = value; this.value = the_value; }
        }

        public float maxValue
        {
            get { return max_value; }
            set { max_value = value; this.value = the_value; }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem the_current;
        [NonSerialized] GameObject selected;

        public static EventSystem current
        {
            get { return the_current; }
            set { the_current = value; }
        }

        public GameObject currentSelectedGameObject { get { return selected; } }

        void OnEnable()
        {
            if (the_current == null) the_current = this;
        }

        // As in Unity: OnSelect goes to the enabled components of the newly selected object that implement ISelectHandler.
        public void SetSelectedGameObject(GameObject selected_object)
        {
            // Unlike Unity, the object that loses selection gets no OnDeselect.
            if (selected_object == selected) return;
            selected = selected_object;
            if (selected_object == null) return;
            BaseEventData data = new BaseEventData(this);
            foreach (Component c in selected_object.GetComponents<Component>())
            {
                ISelectHandler handler = c as ISelectHandler;
                Behaviour b = c as Behaviour;
                if (handler != null && (b == null || b.isActiveAndEnabled)) handler.OnSelect(data);
            }
        }

        internal static void ResetState() { the_current = null; }
    }
}
