using System;

namespace LoversQuarrel
{
	public enum Suit
	{
		/// <summary>
		/// None is 0, the default for new assets.
		/// </summary>
		None,
		Apology,
		Humor,
		Care,
		Food,
		Gift
	}

	/// <summary>
	/// Values are powers of two. A new tag needs the next power and an entry in Names.tagIcons to
	/// show an icon.
	/// </summary>
	[Flags]
	public enum CardTag
	{
		Roses    = 1,
		Flowers  = 2,
		Sweets   = 4,
		Cats     = 8,
		Plush    = 16,
		Jewelry  = 32,
		Expensive = 64,
		Cheap    = 128,
		Phone    = 256,
		Outdoor  = 512,
		Perfume  = 1024,
		Movies   = 2048,
		Homemade = 4096
	}

	/// <summary>
	/// A card's special action, shown in its corner.
	/// </summary>
	public enum CardAction
	{
		None,
		Reverse,
		Skip,
		Wild,
		Cleanse,
		Risk,
		Bluff
	}

	public enum EveningKind
	{
		WeakFirst,
		StrongFirst,
		BonusCard,
		BadCard,
		/// <summary>
		/// Only offered while relation is at or below comfortBelow.
		/// </summary>
		Comfort,
		Relation,
		HandSize
	}

	public enum QuarrelTier
	{
		Light,
		Elite
	}
}
