/*
 * Draws a horizontal value bar: a background panel, a fill inset 4 units on each side, and a
 * centred outlined label. Set shrinks the fill's right anchor to current/max.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    public class ProgressBar : MonoBehaviour
    {
        private Image fill;
        private TextMeshProUGUI text;

        public static ProgressBar Create(Transform parent, string name, Color color, Color? back = null, float fontSize = 26f)
        {
            var rt = UIKit.Panel(parent, name, back ?? Theme.Background, raycast: false);
            var bar = rt.gameObject.AddComponent<ProgressBar>();
            bar.fill = UIKit.Panel(rt.transform, "Fill", color, raycast: false);
            var f = bar.fill.rectTransform;
            f.anchorMin = Vector2.zero; f.anchorMax = Vector2.one; f.offsetMin = new Vector2(4, 4); f.offsetMax = new Vector2(-4, -4);
            bar.text = UIKit.Label(rt.transform, "Text", "", fontSize, Theme.TextLight, TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Stretch(bar.text.rectTransform, 0, 0, 0, 0);
            bar.text.outlineWidth = 0.15f; bar.text.outlineColor = new Color32(0, 0, 0, 160);
            return bar;
        }

        public void Set(float current, float max, string label = null)
        {
            // A max of zero or less gives an empty bar instead of dividing by zero, and values
            // above max clamp to full. For example, 30 of 120 puts the right anchor at 0.25.
            float f = max > 0 ? Mathf.Clamp01(current / max) : 0;
            fill.rectTransform.anchorMax = new Vector2(f, 1);
            // At zero the fill is hidden, since its fixed 4-unit insets would otherwise leave a
            // sliver.
            fill.enabled = f > 0;
            // The default label rounds both numbers, for example "30/120".
            text.text = label ?? string.Format("{0:0}/{1:0}", current, max);
        }
    }
}
