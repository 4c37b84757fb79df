// Stand-in for Unity's UI components (UnityEngine.UI): plain holders of the values the game sets.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public int resizeTextMaxSize = 40;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        /// <summary>Backing field of isOn (a layout may set it without raising the event).</summary>
        public bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>Setting a different value raises onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public float minValue = 0f, maxValue = 1f;
        /// <summary>Backing field of value.</summary>
        public float m_Value;
        public float value
        {
            get { return m_Value; }
            // Setting value only clamps it in this stub; Unity's Slider also fires onValueChanged
            // when the value changes, and there is no such event here.
            set { m_Value = System.Math.Max(minValue, System.Math.Min(maxValue, value)); }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        /// <summary>
        /// Rebuild does nothing in this stub, whereas Unity's ScrollRect recomputes its content
        /// bounds and scrollbars here.
        /// </summary>
        public void Rebuild(CanvasUpdate executing) { }
    }

    public class LayoutGroup : MonoBehaviour { }
    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }
}
