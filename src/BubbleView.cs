using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Speech bubble with a drawn tail. Sprites from <see cref="Art"/>; flat colour when they are missing.
    /// </summary>
    public class BubbleView : MonoBehaviour
    {
        /// <summary>Source px per unit the generator wrote on the bubble sprites.</summary>
        const float Ppu = 2f;

        Image body;
        Image tail;
        TextMeshProUGUI label;
        RectTransform rt;
        bool tailRight;
        float pop;

        /// <summary>A sheet in a size of its own, with the tail on the named side.</summary>
        public static BubbleView Create(Transform parent, string name, Vector2 center, Vector2 size, bool tailRight)
        {
            var rect = UIKit.Center(UIKit.NewRect(name, parent), center.x, center.y, size.x, size.y);
            var view = rect.gameObject.AddComponent<BubbleView>();
            view.rt = rect;
            view.tailRight = tailRight;

            view.body = UIKit.Panel(rect, "Body", Theme.Panel);
            UIKit.Stretch(view.body.rectTransform, 0f, 0f, 0f, 0f);
            view.tail = UIKit.Img(rect, "Tail", Color.white, null, false);
            // The tail is a down-pointing triangle along the bottom edge.
            UIKit.Anchor(view.tail.rectTransform, new Vector2(tailRight ? 0.78f : 0.22f, 0f),
                new Vector2(0.5f, 0.5f), 0f, -10f, 64f, 64f);
            // Mirrored on the right side, so one tail sprite serves both sides.
            view.tail.rectTransform.localScale = new Vector3(tailRight ? -1f : 1f, 1f, 1f);

            view.label = UIKit.Label(rect, "Text", "", 32f, Theme.Text,
                TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Stretch(view.label.rectTransform, 44f, 26f, 44f, 30f);
            view.label.enableAutoSizing = true;
            view.label.fontSizeMin = 18f;
            view.label.fontSizeMax = 32f;

            // SetActive, not enabled: the pop animation is Update-driven.
            rect.gameObject.SetActive(false);
            return view;
        }

        public void Say(string text, BubbleKind kind = BubbleKind.Normal, Color? tint = null)
        {
            // Whitening is light but keeps the dark text readable on every tint.
            const float Amount = 0.38f;
            string Tone()
            {
                switch (kind)
                {
                    case BubbleKind.Shout: return "shout";
                    case BubbleKind.Sad: return "sad";
                    case BubbleKind.Thought: return "thought";
                    default: return "normal";
                }
            }
            var kindName = Tone();
            var color = tint.HasValue ? Color.Lerp(Color.white, tint.Value, Amount) : Color.white;

            var sprite = Art.Get("bubble_" + kindName);
            // A sprite keeps its own shading, so it is tinted from white. The flat fallback blends
            // the tint into Theme.Panel instead.
            if (sprite)
            {
                body.sprite = sprite;
                // Sliced so the corners keep their shape at any bubble size.
                body.type = Image.Type.Sliced;
                body.pixelsPerUnitMultiplier = Ppu;
                body.color = color;
            }
            else
                body.color = tint.HasValue ? Color.Lerp(Theme.Panel, tint.Value, Amount) : Theme.Panel;

            var tailSprite = Art.Get("bubble_tail_" + kindName);
            tail.sprite = tailSprite;
            // The tail is hidden when its sprite is missing, leaving a bubble without a tail.
            tail.enabled = tailSprite;
            tail.color = color;
            label.text = text;
            gameObject.SetActive(true);
            // Drawn above its siblings so the newest bubble is on top.
            transform.SetAsLastSibling();
            // The pop runs from 1 to 0 at 5 per second, so it lasts 0.2 s. Scale is 1 +
            // 0.12·sin(pop·π): 1 at both ends and 1.12 at the midpoint. It uses scaled time, so it
            // freezes while timeScale is 0.
            pop = 1f;
        }

        /// <summary>
        /// pop is left as is; the next Say resets it to 1.
        /// </summary>
        public void Hide() => gameObject.SetActive(false);

        void Update()
        {
            if (pop <= 0f) return;
            pop = Mathf.MoveTowards(pop, 0f, Time.deltaTime * 5f);
            float s = 1f + 0.12f * Mathf.Sin(pop * Mathf.PI);
            rt.localScale = new Vector3(s, s, 1f);
        }
    }
}
