// Stand-in for the Unity UI: Slider (value kept within minValue..maxValue, rounded when wholeNumbers).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        private float _min = 0, _max = 1, _value;
        private bool _wholeNumbers;

        public float minValue { get { return _min; } set { _min = value; Set(_value); } }
        public float maxValue { get { return _max; } set { _max = value; Set(_value); } }
        public bool wholeNumbers { get { return _wholeNumbers; } set { _wholeNumbers = value; Set(_value); } }

        public float value { get { return _value; } set { Set(value); } }

        private void Set(float v)
        {
            // A minValue above maxValue acts as a swapped range here; Unity's Mathf.Clamp does not
            // reorder its bounds.
            v = Math.Clamp(v, Math.Min(_min, _max), Math.Max(_min, _max));
            if (_wholeNumbers)
                v = MathF.Round(v);
            if (v == _value)
                return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }
}
