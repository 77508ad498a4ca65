/*
 * Asset for the generic shop kind. It holds the card pool and offer count, a price multiplier and
 * the pocket items on offer. Create spawns a StandardShopView bound to this asset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>Generic shop: random card offers from <see cref="pool"/> and random pocket items from <see cref="items"/>.</summary>
    [CreateAssetMenu(menuName = "Милые бранятся/Магазин/Обычный", fileName = "Shop_Standard")]
    public class StandardShopData : ShopData
    {
        public List<CardData> pool = new List<CardData>();
        [Min(1)] public int offers = 5;
        [Min(0.1f)] public float priceMultiplier = 1f;

        [Header("Вещи в карман")]
        public List<PocketItemData> items = new List<PocketItemData>();
        [Min(0)] public int itemOffers = 3;

        /// <summary>
        /// The price is never below 1. Example: price 7 × 1.5 = 10.5, which RoundToInt rounds to
        /// the even 10.
        /// </summary>
        public int PriceOf(CardData card) => Mathf.Max(1, Mathf.RoundToInt(card.price * priceMultiplier));

        public override ShopView Create(RectTransform area, RunState run) =>
            ShopView.Spawn<StandardShopView>(this, area, run);
    }
}
