// Stand-in for TextMeshPro: a text component holding its values; nothing is laid out or drawn.
using UnityEngine.UI;

namespace TMPro
{
  public enum TextAlignmentOptions { Left, Center }

  public abstract class TMP_Text : Graphic
  {
    public string text;
    public bool enableAutoSizing;
    public float fontSize = 36f;
    public TextAlignmentOptions alignment;
  }

  public class TextMeshProUGUI : TMP_Text
  {
  }
}
