// Stand-in for TextMeshPro (TMPro) and the TextCore enum it takes: text components that keep what
// the game sets, a size estimate from the text's length and font size, font and sprite assets and
// the shared settings lists. Nothing is rendered.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.TextCore.LowLevel
{
    public enum GlyphRenderMode { SMOOTH, SDFAA }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Left, Center, Right }

    [System.Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2 }

    public enum TextWrappingModes { NoWrap, Normal }
    public enum TextOverflowModes { Overflow, Ellipsis, Truncate }

    public class TMP_Asset : ScriptableObject { }
    public class TMP_SpriteAsset : TMP_Asset { }

    public class TMP_FontAsset : TMP_Asset
    {
        /// <summary>Null for a missing file; nothing is rasterised.</summary>
        public static TMP_FontAsset CreateFontAsset(string fontFilePath, int faceIndex, int samplingPointSize, int atlasPadding,
            UnityEngine.TextCore.LowLevel.GlyphRenderMode renderMode, int atlasWidth, int atlasHeight) =>
            File.Exists(fontFilePath) ? ScriptableObject.CreateInstance<TMP_FontAsset>() : null;
    }

    public static class TMP_Settings
    {
        public static List<TMP_Asset> emojiFallbackTextAssets { get; set; }
        public static List<TMP_FontAsset> fallbackFontAssets { get; set; }
    }

    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; }
        public FontStyles fontStyle { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; }
        public bool enableAutoSizing { get; set; }
        public float fontSizeMin { get; set; }
        public float fontSizeMax { get; set; }
        public float outlineWidth { get; set; }
        public Color32 outlineColor { get; set; }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        /// <summary>
        /// An estimate: half an em a character (rich-text tags left out), 1.2 em a line; wraps at
        /// width when wrapping is on and width is above zero.
        /// </summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            var lines = Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n');
            float em = fontSize * 0.5f, widest = 0;
            int count = 0;
            foreach (var line in lines)
            {
                float w = line.Length * em;
                int wraps = textWrappingMode == TextWrappingModes.Normal && width > 0 && w > width ? Mathf.CeilToInt(w / width) : 1;
                widest = Mathf.Max(widest, wraps > 1 ? width : w);
                count += wraps;
            }
            return new Vector2(widest, count * fontSize * 1.2f);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
