// Stand-in for UnityEngine.UI: Button (onClick), Graphic / Image / Text, Slider and ScrollRect - the members the game
// uses. Nothing is drawn; the host reads the values to show the screen and calls Button.Press() for a tap.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>A tap: the click reaches the listeners only while the button is active and enabled. Returns whether
        /// it did. As with Unity's event system, an exception from a listener is logged and ends that click.</summary>
        public bool Press()
        {
            if (!isActiveAndEnabled) return false;
            try { m_OnClick.Invoke(); }
            catch (System.Exception e) { Debug.LogException(e); }
            return true;
        }
    }

    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        /// <summary>Sizes the rect to the sprite's own pixel size.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rt) rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Slider : MonoBehaviour
    {
        float m_value;
        public float value { get => m_value; set => m_value = Mathf.Clamp01(value); }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }
}
