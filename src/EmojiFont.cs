using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

namespace LoversQuarrel
{
    // The game font lacks many of the emoji used in the game, so they would show as boxes.
    // The system Segoe UI Emoji font is added both as an emoji fallback
    // and as a regular font fallback.
    public static class EmojiFont
    {
        static bool done;

        public static void Setup()
        {
            // The flag is set before the checks, so a missing font is not retried on later calls.
            if (done) return;
            done = true;

            // If the file is absent from the system Fonts folder, emoji stay boxes and only a
            // warning is logged.
            string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts), "seguiemj.ttf");
            if (!File.Exists(path))
            {
                Debug.LogWarning("Системный шрифт эмодзи не найден — иконки будут квадратиками.");
                return;
            }

            // Face 0, sampled at 64 with padding 4, into a 1024×1024 SDF atlas.
            var asset = TMP_FontAsset.CreateFontAsset(path, 0, 64, 4, UnityEngine.TextCore.LowLevel.GlyphRenderMode.SDFAA, 1024, 1024);
            if (asset == null) return;             // the font could not be loaded
            asset.name = "Emoji (system)";

            // Either settings list may be null and is created before adding.
            if (TMP_Settings.emojiFallbackTextAssets == null)
                TMP_Settings.emojiFallbackTextAssets = new List<TMP_Asset>();
            TMP_Settings.emojiFallbackTextAssets.Add(asset);
            if (TMP_Settings.fallbackFontAssets == null)
                TMP_Settings.fallbackFontAssets = new List<TMP_FontAsset>();
            TMP_Settings.fallbackFontAssets.Add(asset);

            // Taken out on quit so the font made at runtime does not stay in the shared settings
            // lists.
            Application.quitting += () =>
            {
                TMP_Settings.emojiFallbackTextAssets?.Remove(asset);
                TMP_Settings.fallbackFontAssets?.Remove(asset);
            };
        }
    }
}
