// Stand-in for TextMesh Pro's text components (TMPro): they hold the text; there is no renderer.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
