/*
 * Opens a modal deck review: a dimmed full-screen layer holding a panel with a title, a close
 * button and a scrolling grid of card faces built by CardView.Create. Everything hangs under the
 * dim object, so destroying it from the close button removes the whole overlay at once.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    // The deck review: every card in a scrolling grid.
    public static class DeckOverlay
    {
        const float Scale = .8f;

        public static void Show(Transform parent, IEnumerable<CardData> cards, string title)
        {
            Sfx.Play("shuffle", 0.7f, 1f, 0.04f, 0.05f);
            var dim = UIKit.Img(parent, "DeckOverlay", Theme.Dim, null, true);
            UIKit.Stretch(dim.rectTransform, 0, 0, 0, 0);
            var box = UIKit.Center(UIKit.Panel(dim.transform, "Box", Theme.BackgroundAlt, true).rectTransform, 0, 0, 1720, 960);

            // Null entries are dropped before counting. Since false sorts before true, ordinary
            // cards come before bad ones and suited cards before suitless ones, then by suit order
            // and title.
            var all = cards.Where(c => c != null).OrderBy(c => c.bad).ThenBy(c => c.suit == Suit.None)
                .ThenBy(c => c.suit).ThenBy(c => c.title).ToList();
            UIKit.Place(UIKit.Label(box, "Title", title + " · " + Names.Cards(all.Count), 44, Theme.TextLight, TextAlignmentOptions.Left, FontStyles.Bold).rectTransform, 40, 24, 1200, 64);
            UIKit.Anchor(UIKit.Rt(UIKit.Btn(box, "Btn_CloseDeck", "Закрыть", Theme.Accent, () => Object.Destroy(dim.gameObject), 30)),
                new Vector2(1, 1), new Vector2(1, 1), -30, -22, 240, 70);

            var scroll = UIKit.ScrollArea(box, "Scroll");
            UIKit.Stretch(UIKit.Rt(scroll.parent), 20, 110, 20, 20);
            var grid = scroll.gameObject.AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(CardView.Width * Scale, CardView.Height * Scale);
            grid.spacing = new Vector2(16, 16);
            grid.padding = new RectOffset(12, 12, 12, 12);
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            // Eight fixed columns; the grid grows downward inside the scroll area as cards are
            // added.
            grid.constraintCount = 8;
            grid.childAlignment = TextAnchor.UpperCenter;

            foreach (var c in all)
            {
                var cell = CardView.Create(UIKit.NewRect("Cell", scroll), c);
                UIKit.Center(cell, 0, 0, CardView.Width, CardView.Height);
                // Cards are built at full size and scaled by 0.8 to fill the 192 × 270.4 cells set
                // above.
                cell.localScale = new Vector3(Scale, Scale, 1);
            }
        }
    }
}
