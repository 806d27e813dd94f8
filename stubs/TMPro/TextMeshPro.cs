// Stand-in for TextMesh Pro (namespace TMPro), the engine's text components (not the real
// package). Nothing is drawn: the components keep their text and settings.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36f;

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
    }

    // The text in the world, drawn in the sorting order of its renderer.
    public class TextMeshPro : TMP_Text
    {
        [SerializeField] int m_sortingOrder;

        public int sortingOrder { get { return m_sortingOrder; } set { m_sortingOrder = value; } }
    }

    // The text on a UI canvas.
    public class TextMeshProUGUI : TMP_Text { }
}
