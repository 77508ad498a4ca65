/*
 * Base for screens whose layout is built in code: each subclass implements Build and places
 * widgets under Root, the screen's own RectTransform. Run and Go are static shortcuts to the
 * session's current run and the game's screen switch, so subclasses read state and navigate
 * without holding references. Backdrop, Header and Sub give screens shared full-canvas art,
 * outlined titles and dark-backed captions.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Экран игры; макет собирается кодом в Build().
    /// </summary>
    public abstract class GameScreen : MonoBehaviour
    {
        /// <summary>
        /// The cast holds only when the component sits on a UI object whose transform is a
        /// RectTransform; otherwise it throws InvalidCastException.
        /// </summary>
        public RectTransform Root => (RectTransform) transform;
        public abstract void Build();
        protected static RunState Run => GameSession.Run;
        protected static void Go<T>() where T : GameScreen => Game.Instance.Go<T>();

        /// <summary>Музыка экрана.</summary>
        public virtual string MusicTrack => "music_day";

        /// <summary>Картинка на весь холст. dim подмешивает тёмный слой — чтобы по ней читались надписи.</summary>
        protected void Backdrop(string sprite, float dim = 0)
        {
            // When the art is missing, the method returns before adding either the picture or the
            // dim layer.
            var art = Art.Get(sprite);
            if (art == null) return;
            var bg = UIKit.Img(Root, "Backdrop", Color.white, art, false);
            UIKit.Stretch(bg.rectTransform, 0, 0, 0, 0);
            // EnvelopeParent scales the picture to cover the whole parent while keeping the
            // sprite's proportions, cropping the overflow; a 1920×1080 sprite gives a ratio of
            // about 1.78.
            var fit = bg.gameObject.AddComponent<AspectRatioFitter>();
            fit.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
            fit.aspectRatio = art.rect.width / art.rect.height;
            // Moved to the back so it draws behind everything Build adds. The dim layer then goes
            // to index 1, above the art and below all other content.
            bg.transform.SetAsFirstSibling();
            if (dim <= 0) return;
            var shade = UIKit.Img(Root, "BackdropDim", new Color(0.1f, 0.06f, 0.12f, dim), null, false);
            UIKit.Stretch(shade.rectTransform, 0, 0, 0, 0);
            shade.transform.SetSiblingIndex(1);
        }

        /// <summary>Заголовок-надпись с обводкой: на фоне без плашек должен читаться издалека.</summary>
        protected TextMeshProUGUI Header(string text, float y, float size = 72, Color? color = null)
        {
            var t = UIKit.Label(Root, "Header", text, size, color ?? Theme.TextLight, TextAlignmentOptions.Center, FontStyles.Bold);
            // The height is 1.5 times the font size, so size 110 gets a 165-unit band that is 1760
            // units wide.
            UIKit.Center(t.rectTransform, 0, y, 1760, size * 1.5f);
            Outline(t);
            return t;
        }

        protected TextMeshProUGUI Sub(string text, float y, float size = 32, Color? color = null)
        {
            var panelW = 1600f;
            var back = UIKit.Panel(Root, "SubBack", new Color(0.12f, 0.08f, 0.14f, 0.85f), false);
            var t = UIKit.Label(back.transform, "Sub", text, size, color ?? Theme.TextLight, TextAlignmentOptions.Center);
            t.textWrappingMode = TextWrappingModes.NoWrap;
            // Measures the unwrapped text, capped at 1600, so the backing panel hugs short
            // captions. The +48 matches the 24-unit padding on each side of the label.
            var width = Mathf.Min(t.GetPreferredValues(text, 4000, size * 2).x, panelW);
            UIKit.Center(back.rectTransform, 0, y, width + 48, size * 1.9f);
            UIKit.Stretch(t.rectTransform, 24, 0, 24, 0);
            // Text that hits the 1600 cap can shrink to 60% of the requested size instead of
            // overflowing the panel.
            t.enableAutoSizing = true;
            t.fontSizeMin = size * 0.6f;
            t.fontSizeMax = size;
            return t;
        }

        protected static void Outline(TextMeshProUGUI t)
        {
            t.outlineWidth = 0.2f;
            t.outlineColor = new Color32(0x1E, 0x12, 0x22, 220);
        }
    }
}
