/*
 * Tests the kitchen and shop rules on heroes, shops and items built in code, so every price and
 * count comes from the test's own setup. Open starts the game, begins a run for the given hero and
 * lets a test change that run before the screen is built, then opens and settles the screen. Each
 * test then presses buttons through their onClick handlers, checking both the disabled state and
 * the handler's own refusal.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;
using static LoversQuarrel.Tests.Make;

namespace LoversQuarrel.Tests
{
    /// <summary>The kitchen's cooking and the shop's buying limits, on a run of a hero made in code.</summary>
    public class KitchenShopTests : Play
    {
        /// <summary>Starts the game, a run for this hero, and opens the screen.</summary>
        RunState Open<T>(CharacterData hero, System.Action<RunState> before = null) where T : GameScreen
        {
            StartGame();
            var run = GameSession.StartRun(hero, Asset<GirlData>());
            // The hook runs before Go, so the screen reads the altered run when it builds.
            before?.Invoke(run);
            Game.Instance.Go<T>();
            Settle();
            Assert.IsType<T>(Screen);
            Assert.Equal(0, errors);
            return run;
        }

        /// <summary>
        /// Buttons are matched by name prefix, such as Buy_ for cards and BuyItem_ for pocket
        /// items.
        /// </summary>
        static Button[] Buttons(string prefix) => Screen.GetComponentsInChildren<Button>().Where(b => b.name.StartsWith(prefix)).ToArray();

        [Fact]
        public void CookingSpendsTheProductsAndAddsAOneUseCopyOfTheDish()
        {
            ItemData meat = Item("meat"), onion = Item("onion");
            var kebab = Card(Suit.Food, 20);
            // The recipe needs 2 meat, one onion at the ingredient's default count, and an empty
            // ingredient with no item.
            var recipe = new Recipe { dish = kebab, ingredients = { new Ingredient { item = meat, count = 2 }, new Ingredient { item = onion }, new Ingredient() } };
            var hero = Asset<CharacterData>(h => h.shop = Asset<ChefShopData>(s => s.recipes.Add(recipe)));
            // Starting with 3 meat and 1 onion, cooking must leave 1 and 0.
            var run = Open<KitchenScreen>(hero, r => { r.AddItem(meat, 3); r.AddItem(onion, 1); });

            Assert.Contains("<color=#7CE0A3>2/2</color>", Text("Need_0")); // a surplus shows as enough
            Click("Cook_0"); // an ingredient without an item asks for nothing
            var made = Assert.Single(run.deck);
            // The deck gets a copy, not the dish asset itself, and only the copy is single-use.
            Assert.NotSame(kebab, made);
            Assert.True(made.singleUse);
            Assert.False(kebab.singleUse);
            Assert.Equal(kebab.name, made.name);
            Assert.Equal(1, run.ItemCount(meat));
            Assert.Equal(0, run.ItemCount(onion));

            // With 1 meat left the recipe is short, so the button is disabled with the short label
            // and the need reads 1/2.
            var cook = Find("Cook_0");
            Assert.False(cook.interactable);
            Assert.Equal("Не хватает", cook.Caption().text);
            Assert.Contains("<color=#FF8A8A>1/2</color>", Text("Need_0"));
            cook.onClick.Invoke(); // the handler refuses too
            Assert.Single(run.deck);
        }

        [Fact]
        public void CardsSellOnceAtTheMultipliedPriceAndOnlyForTheMoneyInHand()
        {
            CardData rose = Card(Suit.Gift, 20), ring = Card(Suit.Gift, 50), note = Card(Suit.Care, 5);
            (rose.price, ring.price, note.price) = (20, 100, 0);
            var shop = Asset<StandardShopData>(s => { s.description = "…"; s.priceMultiplier = 1.5f; });
            shop.pool.AddRange(new[] { rose, ring, note, rose, null });
            var run = Open<ShopScreen>(Asset<CharacterData>(h => { h.startMoney = 65; h.shop = shop; }));
            var offers = Buttons("Buy_");
            Assert.Equal(3, offers.Length); // a repeat and a null are not offered
            // Picks the single offer whose caption ends with the given price.
            Button Priced(int price) => offers.Single(b => b.Caption().text.EndsWith(" " + price));

            var dear = Priced(150);
            Assert.False(dear.interactable);
            dear.onClick.Invoke(); // the handler refuses too
            Assert.Equal(65, run.money);

            // 65 − 30 leaves 35. The free card is priced 1, leaving 34. The deck holds the cards
            // in the order they were bought.
            var cheap = Priced(30);
            cheap.onClick.Invoke();
            Assert.Equal(35, run.money);
            Assert.Equal("✔", cheap.Caption().text);
            cheap.onClick.Invoke(); // sold: not sold twice
            Assert.Equal(35, run.money);
            Priced(1).onClick.Invoke(); // a free card still costs 1
            Assert.Equal(34, run.money);
            Assert.Equal(new[] { rose, note }, run.deck);
        }

        [Fact]
        public void PocketItemsSellOnlyWhileThePocketHasRoomAndTheMoneyLasts()
        {
            PocketItemData ice = Pocket(PocketKind.Relation, price: 10), candles = Pocket(PocketKind.DoubleCard, price: 10),
                diary = Pocket(PocketKind.Reveal, price: 50);
            // Four offers are allowed, but the list holds only three distinct items, so three
            // appear.
            var shop = Asset<StandardShopData>(s => { s.description = "…"; s.itemOffers = 4; });
            shop.items.AddRange(new[] { ice, candles, diary, ice });
            int size = 0;
            // The pocket is filled with Shield items to one below its size, so one purchase fills
            // it.
            var run = Open<ShopScreen>(Asset<CharacterData>(h => { h.startMoney = 30; h.shop = shop; }), r =>
            {
                size = r.balance.pocketSize;
                while (r.pocket.Count < size - 1) r.pocket.Add(Pocket(PocketKind.Shield));
            });
            var offers = Buttons("BuyItem_");
            Assert.Equal(3, offers.Length); // each item once

            var dear = offers.Single(b => b.Caption().text.EndsWith(" 50"));
            Assert.False(dear.interactable);
            dear.onClick.Invoke();
            Assert.Equal(30, run.money);

            var cheap = offers.Where(b => b.Caption().text.EndsWith(" 10")).ToArray();
            cheap[0].onClick.Invoke();
            Assert.Equal(20, run.money);
            Assert.Equal("Карман полон", cheap[1].Caption().text);
            Assert.False(cheap[1].interactable);
            cheap[1].onClick.Invoke(); // a full pocket takes nothing more
            Assert.Equal(20, run.money);
            Assert.Equal(size, run.pocket.Count);
        }
    }
}
