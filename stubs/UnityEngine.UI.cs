// Stand-in for Unity's UI (UnityEngine.UI): the widgets' values, without drawing them.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue, maxValue = 1;
        /// <summary>
        /// Setting value here only clamps it. Unity's Slider also raises onValueChanged when the
        /// value changes.
        /// </summary>
        public float value { get => current; set => current = Math.Clamp(value, minValue, maxValue); }
    }

    public class Scrollbar : Behaviour
    {
        float current;
        public float value { get => current; set => current = Math.Clamp(value, 0f, 1f); }
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action calls;
            public void AddListener(Action call) { calls += call; }
            public void Invoke() => Stubs.Engine.Safe(() => calls?.Invoke());
        }
    }
}
