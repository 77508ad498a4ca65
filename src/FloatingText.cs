/*
 * Shows a short popup text that rises from a given position and fades out. Show builds an outlined
 * label and attaches the component, whose Update moves it, lowers its alpha and destroys it after
 * 0.9 seconds.
 */
using TMPro;
using UnityEngine;

namespace LoversQuarrel
{
    // Floating result number: "+36", "−20", "+5". A popup.
    public class FloatingText : MonoBehaviour
    {
        const float Lifetime = 0.9f;
        TextMeshProUGUI label;
        Vector2 start;
        float t;

        public static void Show(Transform parent, Vector2 position, string text, Color color, float size = 44f)
        {
            var label = UIKit.Label(parent, "Popup", text, size, color, TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Center(label.rectTransform, position.x, position.y, 400, 90);
            label.outlineWidth = 0.2f;
            label.outlineColor = new Color32(0, 0, 0, 180);
            var ft = label.gameObject.AddComponent<FloatingText>();
            ft.label = label; ft.start = position;
        }

        void Update()
        {
            t += Time.deltaTime;
            // It climbs 90 units per second and fades linearly; at 0.45 s it is 40.5 units up at
            // half opacity.
            label.rectTransform.anchoredPosition = start + Vector2.up * (90f * t);
            label.alpha = 1f - t / Lifetime;
            if (t >= Lifetime) Destroy(gameObject);
        }
    }
}
