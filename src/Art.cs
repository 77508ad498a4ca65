/*
 * Lazily loads one ArtLibrary asset from Resources and indexes its sprites by name and its icon
 * names into a set. Every public lookup calls Load first. If the asset is absent, lookups give
 * null or false, and Tag returns the fallback text. ArtLibrary is the asset that holds the sprite
 * list, the icon names and the TMP atlas.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>Lookup of sprites from the generated library.</summary>
    public static class Art
    {
        static ArtLibrary library;
        static Dictionary<string, Sprite> sprites;
        static HashSet<string> icons;

        static void Load()
        {
            // The check uses Unity's object truthiness. While the asset is missing, library stays
            // null, so each later lookup retries Resources.Load and rebuilds empty collections.
            if (sprites != null && library) return;
            library = Resources.Load<ArtLibrary>("Art/ArtLibrary");
            sprites = new Dictionary<string, Sprite>();
            icons = new HashSet<string>();
            if (!library) return;
            foreach (var s in library.sprites)
                if (s) sprites[s.name] = s;
            foreach (var i in library.iconNames)
                icons.Add(i);
        }

        public static Sprite Get(string name)
        {
            Load();
            return name != null && sprites.TryGetValue(name, out var s) ? s : null;
        }

        /// <summary>
        /// Relies on Sprite's implicit bool conversion, so this is true only for a live, non-null
        /// sprite.
        /// </summary>
        public static bool Has(string name) => Get(name);

        /// <summary>Shared TMP sprite atlas of inline icons. Null when not generated.</summary>
        public static TMP_SpriteAsset Icons
        {
            get
            {
                Load();
                return library ? library.icons : null;
            }
        }

        public static bool HasIcon(string name)
        {
            Load();
            return name != null && icons.Contains(name);
        }

        /// <summary>Rich-text marker for an icon, or <paramref name="fallback"/> while the art is missing.</summary>
        public static string Tag(string name, string fallback) =>
            HasIcon(name) ? $"<sprite name=\"{name}\">" : fallback;
    }

    public class ArtLibrary : ScriptableObject
    {
        [Tooltip("Атлас значков для вставки в текст: <sprite name=\"suit_food\">")]
        public TMP_SpriteAsset icons;
        public List<string> iconNames = new List<string>();
        public List<Sprite> sprites = new List<Sprite>();
    }
}
