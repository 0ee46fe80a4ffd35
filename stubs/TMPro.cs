// Stand-in for TextMeshPro: the text component the match clock and the scores are written to.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
