/*
 * Builds two shelves: a row of rarity-weighted random card offers and a row of randomly chosen
 * pocket items, each with a buy button tied to its own slot record. A purchase spends money, adds
 * to the deck or pocket, marks the slot sold, then NotifyChanged runs OnChanged, which calls
 * Refresh. Refresh recomputes every button's caption and interactable state from the current money
 * and pocket. Offers are rolled once at build time and prices are fixed then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    public partial class StandardShopView : ShopView
    {
        /// <summary>Where the card row sits in the shop area.</summary>
        public static readonly Rect CardsBox = Rect.MinMaxRect(-920f, -46f, 520f, 350f);
        /// <summary>Where pocket items sit.</summary>
        public static readonly Rect ItemsBox = Rect.MinMaxRect(-920f, -355f, -210f, -55f);
        /// <summary>Dark translucent backing of a shelf.</summary>
        public static readonly Color ShelfColor = new Color(0.12f, 0.08f, 0.14f, 0.84f);

        public const float ItemTile = 180f;

        readonly List<Slot> slots = new List<Slot>();
        readonly List<ItemSlot> itemSlots = new List<ItemSlot>();

        /// <summary>
        /// Throws if Data is not a StandardShopData; subclasses such as ChefShopData pass the cast.
        /// </summary>
        StandardShopData D => (StandardShopData)Data;

        protected override void Build()
        {
            // BuildOffers must run first, because the Refresh at the end of BuildItems also
            // captions the card slots.
            BuildOffers(Area);
            BuildItems(Area);
        }

        /// <summary>The card offers: each card with its buy button under it.</summary>
        void BuildOffers(RectTransform area)
        {
            const float scale = 0.7f;
            var shelf = Shelf(area, "Cards", CardsBox, "🃏 Карты");
            var cards = Roll(D.pool, D.offers);
            // CardsBox is 1440 wide. With 5 cards, (1440−48)/5 = 278.4, capped to 260. Max(1)
            // avoids dividing by zero when no card was rolled.
            float step = Mathf.Min(260f, (CardsBox.width - 48f) / Mathf.Max(1, cards.Count));
            for (int i = 0; i < cards.Count; i++)
            {
                // Centres the row: 5 cards at step 260 sit at −520, −260, 0, 260, 520.
                float x = (i - (cards.Count - 1) / 2f) * step;
                var view = CardView.Create(shelf, cards[i], "Offer_" + i);
                UIKit.Center(view, x, 28, CardView.Width, CardView.Height);
                view.localScale = new Vector3(scale, scale, 1);
                var slot = new Slot { card = cards[i], price = D.PriceOf(cards[i]) };
                // Each iteration makes a new slot, so every button's closure buys its own offer.
                // The caption stays empty until Refresh.
                slot.buy = UIKit.Btn(shelf, "Buy_" + i, "", Theme.Good, () => Buy(slot), 30);
                UIKit.Center(UIKit.Rt(slot.buy), x, -130, 200, 56);
                slots.Add(slot);
            }
        }

        /// <summary>Different pocket items drawn at random, each a tile with its buy button.</summary>
        void BuildItems(RectTransform area)
        {
            var shelf = Shelf(area, "Items", ItemsBox, "👝 В карман");
            // Nulls and duplicates are dropped, the list is shuffled by random keys, and up to
            // itemOffers are taken. With itemOffers 0, no tile is built.
            var items = D.items.Where(i => i != null).Distinct().OrderBy(_ => UnityEngine.Random.value).Take(D.itemOffers).ToList();
            for (int i = 0; i < items.Count; i++)
            {
                // Tiles are spaced 200 apart: 3 items land at −200, 0, 200.
                float x = (i - (items.Count - 1) / 2f) * (ItemTile + 20f);
                var tile = UIKit.Panel(shelf, "Item_" + i, Theme.Panel);
                UIKit.Center(tile.rectTransform, x, 12, ItemTile, ItemTile);
                PocketBar.Fill(tile.transform, items[i], ItemTile);
                var slot = new ItemSlot { item = items[i] };
                slot.buy = UIKit.Btn(shelf, "BuyItem_" + i, "", Theme.Good, () => BuyItem(slot), 26);
                UIKit.Center(UIKit.Rt(slot.buy), x, -110, ItemTile, 52);
                itemSlots.Add(slot);
            }
            // Captions and interactable states right from the start.
            Refresh();
        }

        /// <summary>A titled shelf placed at section coordinates.</summary>
        public static RectTransform Shelf(RectTransform parent, string name, Rect box, string title)
        {
            var rect = UIKit.Panel(parent, name, ShelfColor).rectTransform;
            // Box coordinates become a centred rect. ItemsBox gives centre (−565, −205) and size
            // 710×300.
            UIKit.Center(rect, box.center.x, box.center.y, box.width, box.height);
            UIKit.Place(UIKit.Label(rect, "Title", title, 28f, Theme.TextLight,
                TextAlignmentOptions.Left, FontStyles.Bold).rectTransform, 24f, 8f, box.width - 48f, 40f);
            return rect;
        }

        void BuyItem(ItemSlot slot)
        {
            // Repeats the conditions Refresh uses to enable the button, so this never buys a sold
            // slot, overspends or overfills the pocket.
            if (slot.sold || Run.money < slot.item.price || Run.PocketFull) return;
            Run.money -= slot.item.price;
            Run.pocket.Add(slot.item);
            slot.sold = true;
            Sfx.Play("buy", 1f, 1f, 0.04f, 0.05f);
            NotifyChanged();
        }

        void Buy(Slot slot)
        {
            // Card purchases check only money and sold state; the deck has no limit here.
            if (slot.sold || Run.money < slot.price) return;
            Run.money -= slot.price;
            Run.deck.Add(slot.card);
            slot.sold = true;
            Sfx.Play("buy", 1f, 1f, 0.04f, 0.05f);
            NotifyChanged();
        }

        protected virtual void Refresh()
        {
            foreach (var slot in slots)
            {
                UIKit.Caption(slot.buy).text = slot.sold ? "✔" : $"{Run.character.currencyIcon} {slot.price}";
                slot.buy.interactable = !slot.sold && Run.money >= slot.price;
            }
            foreach (var slot in itemSlots)
            {
                // Sold takes priority over a full pocket, so a bought item keeps its check mark.
                UIKit.Caption(slot.buy).text = slot.sold ? "✔"
                    : Run.PocketFull ? "Карман полон"
                    : $"{Run.character.currencyIcon} {slot.item.price}";
                slot.buy.interactable = !slot.sold && !Run.PocketFull && Run.money >= slot.item.price;
            }
        }

        protected override void OnChanged() => Refresh();

        class Slot
        {
            public CardData card;
            public int price;
            public Button buy;
            public bool sold;
        }

        class ItemSlot
        {
            public PocketItemData item;
            public Button buy;
            public bool sold;
        }

        static List<CardData> Roll(IEnumerable<CardData> pool, int count)
        {
            // Weighted draw without replacement. When the pool holds fewer distinct cards than
            // count, it returns fewer.
            var left = pool.Where(c => c != null).Distinct().ToList();
            var result = new List<CardData>();
            while (result.Count < count && left.Count > 0)
            {
                // The total is recomputed each round because the previous pick was removed.
                float total = left.Sum(Weight);
                float roll = UnityEngine.Random.value * total;
                // Defaults to the last card in case rounding leaves roll slightly positive after
                // all weights are subtracted.
                CardData pick = left[left.Count - 1];
                foreach (var c in left)
                {
                    roll -= Weight(c);
                    // With common, uncommon and rare cards (6+3+1 = 10), a value of 0.75 gives
                    // roll 7.5. Subtracting 6 leaves 1.5, subtracting 3 leaves −1.5, so the
                    // uncommon card is picked.
                    if (roll <= 0f) { pick = c; break; }
                }
                result.Add(pick);
                left.Remove(pick);
            }
            return result;
        }

        /// <summary>
        /// Any rarity other than Uncommon or Rare weighs 6. With one card of each, a common comes
        /// first 60% of the time.
        /// </summary>
        static float Weight(CardData c) => c.rarity == CardRarity.Uncommon ? 3f : c.rarity == CardRarity.Rare ? 1f : 6f;
    }
}
