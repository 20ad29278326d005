// Stand-in for TextMesh Pro: TMP_InputField (text; onValueChanged when the text changes).
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Holds only text; the real field also raises onEndEdit and onSubmit.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        private string _text = "";

        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (value == _text)
                    return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
