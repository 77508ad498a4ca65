/*
 * Gives each suit and action a stable key, and every icon comes from Art.Tag with an art key and
 * an emoji fallback. The properties build their strings anew on each access. It also formats
 * Russian counts and signed numbers, and any enum value without a mapping yields an empty string.
 */
namespace LoversQuarrel
{
	/// <summary>
	/// Display names and icons for the suit, action and tag enums, and the UI's common icons.
	/// </summary>
	public static class Names
	{
		public static string Relation => Art.Tag("ui_flame", "🔥");
		public static string Blocked  => Art.Tag("ui_blocked", "🚫");
		public static string BadCard  => Art.Tag("ui_bad_card", "😬");
		public static string Big      => Art.Tag("ui_big_hit", "💨");
		public static string Rethink  => Art.Tag("ui_rethink", "🔀");
		public static string Unknown  => Art.Tag("ui_unknown", "❓");
		public static string Timer    => Art.Tag("ui_timer", "⏰");
		public static string Deck     => Art.Tag("ui_deck", "🃏");
		public static string Day      => Art.Tag("ui_day", "📅");
		public static string Evening  => Art.Tag("ui_evening", "🌙");
		public static string Star => Art.Tag("ui_star", "⭐");
		/// <summary>
		/// The fallback wraps the star in rich-text alpha tags so that it shows faded.
		/// </summary>
		public static string StarEmpty => Art.Tag("ui_star_empty", "<alpha=#35>⭐<alpha=#FF>");

		public static string Key(this Suit s) => s switch { Suit.Apology => "apology", Suit.Humor => "humor", Suit.Care => "care", Suit.Food => "food", Suit.Gift => "gift", _ => "" };
		public static string Icon(this Suit s) => s switch
		{
			Suit.Apology => Art.Tag("suit_apology", "🙏"),
			Suit.Humor   => Art.Tag("suit_humor", "😂"),
			Suit.Care    => Art.Tag("suit_care", "🤗"),
			Suit.Food => Art.Tag("suit_food", "🍲"),
			Suit.Gift    => Art.Tag("suit_gift", "🎁"),
			_            => ""
		};
		public static string Title(this Suit s) => s switch
		{
			Suit.Apology => "Извинения",
			Suit.Humor   => "Юмор",
			Suit.Care    => "Забота",
			Suit.Food    => "Еда",
			Suit.Gift    => "Подарки",
			_            => ""
		};

		/// <summary>
		/// Cleanse maps to the key "exhale", matching its icon key action_exhale.
		/// </summary>
		public static string Key(this CardAction a) => a switch { CardAction.Reverse => "reverse", CardAction.Skip => "skip", CardAction.Wild => "wild", CardAction.Cleanse => "exhale", CardAction.Risk => "risk", CardAction.Bluff => "bluff", _ => "" };
		public static string Icon(this CardAction a) => a switch
		{
			CardAction.Reverse => Art.Tag("action_reverse", "🔄"),
			CardAction.Skip    => Art.Tag("action_skip", "🛑"),
			CardAction.Wild    => Art.Tag("action_wild", "🌈"),
			CardAction.Cleanse => Art.Tag("action_exhale", "🧹"),
			CardAction.Risk    => Art.Tag("action_risk", "🎲"),
			CardAction.Bluff   => Art.Tag("action_bluff", "🤥"),
			_                  => ""
		};
		// Short human words for the card's effect: printed under the picture and
		// shown on tap, so nobody has to guess what a symbol means.
		public static string Hint(this CardAction a) => a switch
		{
			CardAction.Reverse => "вернуть её удар",
			CardAction.Skip    => "она пропускает ход",
			CardAction.Wild    => "сменить её желание",
			CardAction.Cleanse => "сбросить " + BadCard + " из руки",
			_                  => ""
		};

		/// <summary>
		/// Appends one icon per set flag, following the order of the tagIcons table. A value with
		/// no known flags gives an empty string.
		/// </summary>
		public static string Icons(this CardTag tags)
		{
			string s = "";
			foreach (var (Tag, Key, Icon) in tagIcons)
				if ((tags & Tag) != 0) s += Art.Tag(Key, Icon);
			return s;
		}

		/// <summary>Russian count noun: 1 день, 2 дня, 5 дней.</summary>
		public static string Plural(int n, string one, string few, string many)
		{
			// Only the last two digits decide the form, and the sign is ignored: 21 gives день,
			// 112 falls in 11–14 and gives дней, and −3 gives дня.
			n = System.Math.Abs(n) % 100;
			if (n >= 11 && n <= 14) return many;
			return (n % 10) switch { 1 => one, >= 2 and <= 4 => few, _ => many };
		}

		/// <summary>
		/// Days(21) gives "21 день", and Days(5) gives "5 дней".
		/// </summary>
		public static string Days(int n) => $"{n} {Plural(n, "день", "дня", "дней")}";

		public static string Cards(int n) => $"{n} {Plural(n, "карта", "карты", "карт")}";

		/// <summary>
		/// Negative numbers get the Unicode minus sign rather than a hyphen, so -5 becomes "−5",
		/// and 0 carries no sign.
		/// </summary>
		public static string Signed(int n) => n > 0 ? $"+{n}" : n < 0 ? $"−{-n}" : "0";

		/// <summary>
		/// Holds the five suits that have keys, icons and titles.
		/// </summary>
		public static readonly Suit[] AllSuits = { Suit.Apology, Suit.Humor, Suit.Care, Suit.Food, Suit.Gift };

		/// <summary>
		/// Each row pairs a flag with its art key and emoji fallback. The row order is the order in
		/// which Icons prints the tags.
		/// </summary>
		static readonly (CardTag Tag, string Key, string Icon)[] tagIcons =
		{
			(CardTag.Roses,     "tag_roses",     "🌹"),
			(CardTag.Flowers,   "tag_flowers",   "💐"),
			(CardTag.Sweets,    "tag_sweets",    "🍬"),
			(CardTag.Cats,      "tag_cats",      "🐈"),
			(CardTag.Plush,     "tag_plush",     "🧸"),
			(CardTag.Jewelry,   "tag_jewelry",   "💍"),
			(CardTag.Expensive, "tag_expensive", "💰"),
			(CardTag.Cheap,     "tag_cheap",     "🏷️"),
			(CardTag.Phone,     "tag_phone",     "📱"),
			(CardTag.Outdoor,   "tag_outdoor",   "🌳"),
			(CardTag.Perfume,   "tag_perfume",   "🌸"),
			(CardTag.Movies,    "tag_movies",    "🎬"),
			(CardTag.Homemade,  "tag_homemade",  "🏠"),
		};
	}
}
