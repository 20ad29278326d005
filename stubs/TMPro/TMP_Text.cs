// Stand-in for TextMesh Pro: TMP_Text and TextMeshProUGUI (a UI text).
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
