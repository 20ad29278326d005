// Stand-in for the Unity UI: Dropdown (options with texts; value raises onValueChanged when it changes).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }

        public class OptionData
        {
            public string text { get; set; }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();

        private int _value;

        public int value
        {
            get { return _value; }
            set
            {
                // With no options any value is stored and reported; Unity's Dropdown then keeps
                // the old value.
                if (options.Count > 0)
                    value = Math.Clamp(value, 0, options.Count - 1);
                if (value == _value)
                    return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
