/*
 * Sits between the shift and the shop: lists the hero's recipes, shows ingredient stock, and turns
 * ingredients into a single-use copy of a dish added to the deck. Build lays out the fridge panel
 * and one dish card per recipe with its need label and cook button, and keeps those widgets in
 * rows. Refresh rebuilds the fridge list and updates every row from Run's item counts. Cook spends
 * the ingredients, adds the card and calls Refresh, so every panel follows the inventory. If the
 * hero's shop is not ChefShopData, the recipe and fridge lists stay empty.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Кухня — между сменой и магазином: блюдо становится картой в колоде на один раз.
    /// </summary>
    public class KitchenScreen : GameScreen
    {
        private RunHud hud;
        private Button deckButton;
        private RectTransform fridge;
        /// <summary>
        /// Null when the character's shop is another type; Build and Refresh both check it before
        /// reading recipes.
        /// </summary>
        private ChefShopData Data => Run.character.shop as ChefShopData;

        /// <summary>Ссылки нужны дальше — расположение собирается в Build().</summary>
        private readonly System.Collections.Generic.List<(Recipe recipe, Button cook, TextMeshProUGUI need)> rows = new();

        public override void Build()
        {
            Backdrop("bg_restaurant_kitchen", 0.5f);
            hud = RunHud.Create(Root, true);

            Header("🍳 Кухня", 395, 50);
            Sub("Продукты остались со смены. Приготовь ей что-нибудь — блюдо станет картой в колоде на один раз", 322, 28, Theme.TextLight);

            const float fridgeW = 420;
            var fridgePanel = UIKit.Panel(Root, "Fridge", new Color(0.12f, 0.08f, 0.14f, 0.82f), false);
            UIKit.Center(fridgePanel.rectTransform, UIKit.LeftX(fridgeW), 10, fridgeW, 540);
            UIKit.Place(UIKit.Label(fridgePanel.rectTransform, "Title", "🧊 Холодильник", 36, Theme.TextLight,
                TextAlignmentOptions.Center, FontStyles.Bold).rectTransform, 0, 18, fridgeW, 50);
            fridge = UIKit.Stretch(UIKit.NewRect("Items", fridgePanel.rectTransform), 20, 84, 20, 20);

            var recipes = Data != null ? Data.recipes.Where(r => r.dish != null).ToList() : new System.Collections.Generic.List<Recipe>();
            // The recipe plate spans x from -460 to 920, a width of 1380 centred at 230. Cards are
            // 330 wide and 360 apart, so rowW is the row's outer width. With two recipes, rowW =
            // 690 and the centres land at 230-345+165 = 50 and 410.
            float recipesX = -460, recipesW = 920 - recipesX, rowStep = 360, rowW = rowStep * recipes.Count - (rowStep - 330);
            var plate = UIKit.Panel(Root, "Recipes", new Color(0.12f, 0.08f, 0.14f, 0.82f), false);
            UIKit.Center(plate.rectTransform, recipesX + recipesW / 2, 10, recipesW, 540);
            for (int i = 0; i < recipes.Count; i++)
                BuildRecipe(recipes[i], i, recipesX + recipesW / 2 - rowW / 2 + 165 + i * rowStep, 330);

            deckButton = UIKit.Btn(Root, "Btn_Deck", "", Theme.PanelDark, () => DeckOverlay.Show(Root, Run.deck, "Твоя колода"));
            UIKit.Center(UIKit.Rt(deckButton), UIKit.LeftX(240), UIKit.BottomY(86), 240, 86);

            const float nextW = 460;
            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_ToShop", "🛒 В магазин →", Theme.Accent, () => Go<ShopScreen>(), 38)),
                UIKit.RightX(nextW), UIKit.BottomY(96), nextW, 96);

            Refresh();
        }

        private void BuildRecipe(Recipe recipe, int index, float x, float w)
        {
            // The preview uses the same SingleUseCopy that Cook adds, so the card shown matches
            // the card gained.
            var plate = CardView.Create(Root, RunState.SingleUseCopy(recipe.dish), "Dish_" + index);
            UIKit.Center(plate, x, 92, CardView.Width, CardView.Height);

            var need = UIKit.Label(Root, "Need_" + index, "", 34, Theme.TextLight, TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Center(need.rectTransform, x, -112, w, 56);
            Outline(need);
            var cook = UIKit.Btn(Root, "Cook_" + index, "Приготовить", Theme.Good, () => Cook(recipe));
            UIKit.Center(UIKit.Rt(cook), x, -196, w - 40, 80);
            rows.Add((recipe, cook, need));
        }

        /// <summary>
        /// Ingredient entries with a null item are ignored. A recipe whose entries all lack items
        /// can therefore always be cooked.
        /// </summary>
        private bool CanCook(Recipe r) => r.ingredients.All(g => g.item == null || Run.ItemCount(g.item) >= g.count);

        private void Cook(Recipe r)
        {
            // Checked again here, so a call while stock is short spends nothing and adds no card.
            if (!CanCook(r)) return;
            // A negative count spends stock: a recipe needing 2 of an item with 5 in stock leaves
            // 3.
            foreach (var ingredient in r.ingredients.Where(g => g.item != null)) Run.AddItem(ingredient.item, -ingredient.count);
            // A new copy is made per cook, so each cooked dish becomes its own deck card.
            var made = RunState.SingleUseCopy(r.dish);
            Run.deck.Add(made);
            Sfx.Play("cook", 1f, 1f, 0.04f, 0.05f);
            FloatingText.Show(Root, new Vector2(0, 200), "+" + Names.Deck + " " + r.dish.title, Theme.Good, 52);
            Refresh();
        }

        private void Refresh()
        {
            hud.Refresh();
            deckButton.Caption().text = $"{Names.Deck} {Run.deck.Count}";

            // Refresh runs after every Cook, so the old fridge rows are removed before new ones
            // are laid out from the top.
            foreach (Transform t in fridge) Destroy(t.gameObject);
            // Shows each distinct ingredient used by any recipe, even when its count is zero.
            var items = Data != null ? Data.recipes.SelectMany(r => r.ingredients).Select(g => g.item).Where(i => i != null).Distinct().ToList() : new System.Collections.Generic.List<ItemData>();
            float by = 0;
            const float fridgeW = 380;
            foreach (var item in items)
            {
                var row = UIKit.Place(UIKit.Panel(fridge, "Item", Theme.Panel, false).rectTransform, 0, by, fridgeW, 96);
                UIKit.Place(UIKit.Label(row, "Icon", item.emoji, 60, Color.white, TextAlignmentOptions.Center).rectTransform, 10, 8, 90, 80);
                UIKit.Place(UIKit.Label(row, "Title", item.title, 30, Theme.Text, TextAlignmentOptions.Left, FontStyles.Bold).rectTransform, 110, 8, 170, 80);
                UIKit.Place(UIKit.Label(row, "Count", $"×{Run.ItemCount(item)}", 44, Theme.Text, TextAlignmentOptions.Right, FontStyles.Bold).rectTransform, fridgeW - 110, 8, 92, 80);
                by += 108;
            }
            // With no ingredient items at all, All is true and the empty note shows as well.
            if (items.All(i => Run.ItemCount(i) == 0))
                UIKit.Place(UIKit.Label(fridge, "Empty", "Продукты кончились. Новые принесёшь со следующей смены", 24, Theme.TextDim, TextAlignmentOptions.Center).rectTransform, 0, by + 6, fridgeW, 100);

            foreach (var (recipe, cook, need) in rows)
            {
                // Needing 3 and having 5 shows 3/3 in green; having 1 shows 1/3 in red. Min keeps
                // the shown count from going past the need.
                need.text = string.Join("   ", recipe.ingredients.Where(g => g.item != null).Select(g =>
                {
                    var have = Run.ItemCount(g.item);
                    var hex = have >= g.count ? "#7CE0A3" : "#FF8A8A";
                    return $"{g.item.emoji}<color={hex}>{Mathf.Min(have, g.count)}/{g.count}</color>";
                }));
                var ok = CanCook(recipe);
                // The button is disabled and relabelled together, so a short recipe cannot be
                // clicked.
                cook.interactable = ok;
                cook.Caption().text = ok ? "Приготовить" : "Не хватает";
            }
        }
    }
}
