/*
 * Declares the card vocabulary: enums for action, rarity and suit, a bit-flag tag set, and a plain
 * rating struct that holds two integers and several flags.
 */
using UnityEngine;

namespace LoversQuarrel
{
    public enum CardAction { None, Reverse, Skip, Wild, Cleanse, Risk, Bluff }

    public enum CardRarity { Common, Uncommon, Rare }

    public enum Suit { None, Apology, Humor, Care, Food, Gift }

    /// <summary>
    /// Each tag is its own bit, so a card's tags combine with bitwise OR. For example, Flowers |
    /// Sweets is 1 + 4 = 5, and None means no bits are set.
    /// </summary>
    [System.Flags]
    public enum CardTag
    {
        None = 0,
        Flowers = 1 << 0, Roses = 1 << 1, Sweets = 1 << 2, Cats = 1 << 4,
        Plush = 1 << 5, Jewelry = 1 << 6, Expensive = 1 << 7, Cheap = 1 << 8,
        Phone = 1 << 9, Outdoor = 1 << 10, Perfume = 1 << 11,
        Movies = 1 << 12, Homemade = 1 << 13,
    }

    public struct CardRating
    {
        public int value;
        public bool blocked;
        public bool matched;
        public bool half;
        public bool liked;
        public bool doubled;
        public bool tired;
        public int full;
    }
}
