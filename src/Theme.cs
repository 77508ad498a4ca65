using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>
    /// Тема: розово-фиолетовая. Фон #2A1B2E (тёплый сливовый),
    /// акцент #FF6B8B (коралово-розовый), огонь #FF9F43.
    /// </summary>
    public static class Theme
    {
        // Фоны и панели
        public static readonly Color Background = Hex("2A1B2E");
        public static readonly Color BackgroundAlt = Hex("3B2540");
        public static readonly Color PanelDark = Hex("4A3150");
        public static readonly Color Panel = Hex("FFF4EC");

        // Текст — тёмный сливовый
        public static readonly Color Text = Hex("2A1B2E");
        public static readonly Color TextMuted = Hex("7A6380");
        public static readonly Color TextLight = Hex("FFF4EC");
        public static readonly Color TextDim = Hex("BBA6C0");

        // Акценты
        public static readonly Color Accent = Hex("FF6B8B"); // коралово-розовый — тепло
        public static readonly Color Spark = Hex("FF9F43"); // огонь
        public static readonly Color Grudge = Hex("E84A5F"); // обида — алый
        public static readonly Color Nerves = Hex("5DADE2"); // нервы
        public static readonly Color Energy = Hex("F7D154"); // энергия
        public static readonly Color Good = Hex("5CC98A"); // сочувствие
        /// <summary>
        /// The same value as Grudge.
        /// </summary>
        public static readonly Color Bad = Hex("E84A5F"); // злая

        /// <summary>
        /// 60% black used to dim the screen behind overlays.
        /// </summary>
        public static readonly Color Dim = new Color(0, 0, 0, 0.60f);

        /// <summary>Сочная акварельная гамма — все цвета тёплые, без школьных primary.</summary>
        public static Color SuitColor(Suit s) => s switch
        {
            Suit.Apology => Hex("5B9BE0"), // нежная лазурь — просьба
            Suit.Humor => Hex("F2C230"),   // солнечное жёлтое — смешинка
            Suit.Care => Hex("52B97C"),    // свежая мята — сочувствие
            Suit.Food => Hex("F08A3C"),    // мандариновый — вкусно
            Suit.Gift => Hex("EC6FA0"),    // розовый — подарок
            _ => Hex("5D4E60"),            // тёплый графит
        };

        /// <summary>
        /// A bad card is drawn in one red regardless of its suit.
        /// </summary>
        public static Color CardColor(CardData c) => c.bad ? Hex("C0392B") : SuitColor(c.suit);

        public static Color Hex(string hex)
        {
            // The hex constants are written without '#', so it is prepended here.
            ColorUtility.TryParseHtmlString("#" + hex, out var c);
            return c;
        }
    }
}
