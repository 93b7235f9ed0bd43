// Stand-in for Unity's UI and EventSystems parts (graphics, canvas, pointer events): plain state, nothing drawn or ray-cast.
using System;
using System.Linq;

// Canvas and CanvasGroup sit in UnityEngine itself, as in the engine (ScreenA_Fade and DropDownPanel import only that).
namespace UnityEngine
{
    /// <summary>The root of a UI and its camera.</summary>
    public class Canvas : Behaviour
    {
        [SerializeField] Camera m_WorldCamera;
        public Camera worldCamera { get => m_WorldCamera; set => m_WorldCamera = value; }
    }

    /// <summary>Fades a UI branch as one.</summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A UI element drawn with a colour and a material.</summary>
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [NonSerialized] Material m_Default;
        public Color color { get => m_Color; set => m_Color = value; }
        // The assigned material, else a default one made once for this graphic.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : m_Default != null ? m_Default : (m_Default = new Material());
            set => m_Material = value;
        }
    }

    /// <summary>A UI sprite, with a radial fill setting.</summary>
    public class Image : Graphic
    {
        public enum Origin360 { Bottom, Right, Top, Left }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] int m_FillOrigin;
        [SerializeField] bool m_FillClockwise = true;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }
        public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
    }

    /// <summary>A UI label.</summary>
    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    /// <summary>Finds the UI under the pointer in a real engine; a marker here.</summary>
    public class GraphicRaycaster : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Routes input to the UI; `current` is the first active one.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => Engine.Live<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);
    }

    /// <summary>Data sent with a UI event.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    /// <summary>Data sent with a pointer event.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
