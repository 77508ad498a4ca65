/*
 * Lays out the hero's own shop view from its shop data, plus a pocket shelf of carried items, the
 * hero's dossier panel, a deck button and the way home to the fight. Refresh updates the HUD, deck
 * count and pocket each time the shop view raises Changed, and once at the end of Build.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    public partial class ShopScreen : GameScreen
    {
        private const float SideW = 360;
        private RunHud hud;
        private Button deckButton;
        /// <summary>
        /// The pocket shelf box in the same screen-centred coordinates as the shop view: x from
        /// -190 to 520, y from -355 to -55.
        /// </summary>
        private static readonly Rect PocketBox = Rect.MinMaxRect(-190, -355, 520, -55);
        private PocketBar pocket;
        private TextMeshProUGUI pocketTitle;
        private RectTransform mine;

        public override void Build()
        {
            Backdrop("bg_shop", 0.5f);
            hud = RunHud.Create(Root, true);

            var shop = Run.character.shop;
            Header("🛒 " + shop.title, 395, 50);
            Sub(shop.description, 322, 28, Theme.TextLight);

            // The view fills the screen, so its boxes are in screen-centred coordinates.
            shop.Create(Root, Run).Changed += Refresh;

            var pocketShelf = StandardShopView.Shelf(Root, "PocketShelf", PocketBox, "");
            pocketTitle = pocketShelf.Find("Title").GetComponent<TextMeshProUGUI>();
            pocket = PocketBar.Create(pocketShelf, Run, StandardShopView.ItemTile);
            UIKit.Center(pocket.Rt(), 0, -24, pocket.Rt().sizeDelta.x, StandardShopView.ItemTile);

            mine = UIKit.Sheet(Root, "Mine").rectTransform;
            // The panel is at least 200 tall. Its top stays at y 350 because the centre moves down
            // by half the height, so a height of 400 gives a centre of 150.
            float mh = Mathf.Max(DossierView.BuildMine(mine, Run, SideW, null, false), 200);
            UIKit.Center(mine, UIKit.RightX(SideW), 350 - mh / 2, SideW, mh);

            deckButton = UIKit.Btn(Root, "Btn_Deck", "", Theme.PanelDark, () => DeckOverlay.Show(Root, Run.deck, "Твоя колода"));
            UIKit.Center(UIKit.Rt(deckButton), UIKit.LeftX(240), UIKit.BottomY(86), 240, 86);

            const float nextW = 460;
            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_ToFight", "🌙 Домой, к ней →", Theme.Accent, () => Go<FightScreen>(), 38)),
                UIKit.RightX(nextW), UIKit.BottomY(96), nextW, 96);

            Refresh();
        }

        private void Refresh()
        {
            hud.Refresh();
            deckButton.Caption().text = $"{Names.Deck} {Run.deck.Count}";
            // Guarded because the Changed handler is attached before pocket and pocketTitle are
            // assigned.
            if (pocket != null) pocket.Refresh();
            if (pocketTitle != null) pocketTitle.text = $"👝 Карман · {Run.pocket.Count}/{Run.balance.pocketSize}";
        }
    }
}
