// Stand-in for TextMesh Pro: TMP_Text, TextMeshProUGUI (UI text) and TextMeshPro (world text); state only, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A text with a colour.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
