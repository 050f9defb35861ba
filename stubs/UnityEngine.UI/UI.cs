// Stand-in for Unity's UI (UnityEngine.UI, RectTransform, Canvas): component state and events; no layout, no drawing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; }
        public virtual bool IsInteractable() { return interactable; }

        // A pointer click reaches a component only while it is active, enabled and interactable; what its handler
        // throws is logged, as Unity's event system does.
        protected void Click(Action handler)
        {
            if (!IsActive() || !IsInteractable()) return;
            try { handler(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Host: a pointer click on the button (invokes onClick if active, enabled and interactable).
        public void Press() { Click(onClick.Invoke); }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public readonly ToggleEvent onValueChanged = new ToggleEvent();

        bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        // Host: a pointer click on the toggle (flips isOn if active, enabled and interactable).
        public void Press() { Click(() => isOn = !isOn); }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Elastic, Clamped }
        public MovementType movementType { get; set; } = MovementType.Elastic;
    }

    public abstract class LayoutGroup : UIBehaviour { }
    public class VerticalLayoutGroup : LayoutGroup { }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
