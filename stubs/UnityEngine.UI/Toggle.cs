// Stand-in for the Unity UI: Toggle and ToggleGroup (one toggle of a group on at a time).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public ToggleGroup group { get; set; }

        private bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (value == _isOn)
                    return;
                List<Toggle> others = new List<Toggle>();
                if (group != null)
                {
                    foreach (Toggle t in Engine.FindAll<Toggle>())
                        if (t != this && t.group == group && t._isOn)
                            others.Add(t);
                    // The only toggle on in a group cannot be switched off.
                    if (!value && others.Count == 0)
                        return;
                }
                _isOn = value;
                if (value)
                {
                    // The others go off (raising their events) before this one reports.
                    foreach (Toggle t in others)
                        t.isOn = false;
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
    }
}
