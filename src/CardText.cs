namespace LoversQuarrel
{
    /// <summary>
    /// Единый язык карты: текст для руки, лавки и карманных вещей.
    /// </summary>
    public static class CardText
    {
        public const string Good = "#1E9E57";   // плюсовое
        public const string Bad = "#D63A4F";   // минусовое
        public const string Dim = "#8A7F8E";   // вторичное, перечёркнутое

        /// <summary>Угол карты: число с учётом её цены в раунде (<c>rating</c>), если она есть.
        /// Урезанная цена показывается рядом с перечёркнутой полной.</summary>
        public static string Corner(CardData c, CardRating? rating = null)
        {
            // Blocked overrides both the action icon and the number.
            if (rating is { blocked: true }) return Names.Blocked;           // 🚫
            if (c.action != CardAction.None) return Names.Icon(c.action);
            int v = rating?.value ?? c.value;
            // Zero counts as plus and is drawn in the Good colour.
            string number = "<color=" + (v < 0 ? Bad : Good) + ">" + Names.Signed(v) + "</color>";
            // When halved or tired, the full price goes first, small and struck through. For
            // example, a struck 30 sits beside the current 15.
            if (rating is { half: true } || rating is { tired: true })
                number = "<size=60%><color=" + Dim + "><s>" + Names.Signed(rating.Value.full)
                         + "</s></color></size> " + number;
            return number;
        }

        /// <summary>Половина, округлённая до 5.</summary>
        static int Half(int v) => (v + 5) / 10 * 5;

        /// <summary>Что карта делает — строкой под ней.
        /// <paramref name="rating"/> — цена в раунде; без него — условия карты.</summary>
        public static string Sub(CardData c, CardRating? rating = null)
        {
            // A blocked card gets no subtitle, only the blocked mark in the corner.
            if (rating is { blocked: true }) return "";                                // «не сработало»
            switch (c.action)
            {
                case CardAction.None:
                    // A plain card has no subtitle unless she is tired of it.
                    return rating is not { tired: true } ? ""
                        : "<color=" + Bad + ">надоело: ½</color>";
                case CardAction.Bluff:
                case CardAction.Risk:
                    // The success side uses the round price when a rating is given. The fail side
                    // is always the card's own failValue.
                    int v = rating?.value ?? c.value;
                    return "<color=" + Good + ">" + Names.Signed(v) + "</color> или <color="
                           + Bad + ">" + Names.Signed(c.failValue) + "</color>";
                default:
                    return Names.Hint(c.action);
            }
        }

        /// <summary>Короткая сводка карты в одну строку.</summary>
        public static string Inline(CardData c)
        {
            // Passes no rating, so the card's base value and conditions are shown.
            string second = Sub(c);
            return Names.Relation + Corner(c) + (second.Length > 0 ? "  " + second : "");
        }
    }
}
