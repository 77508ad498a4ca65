/*
 * Builds the hero selection screen: a centred row of equal-width cards, then a back button that
 * returns to the main menu. The row holds one clickable card for each non-null character in the
 * game database, followed by one greyed card for each entry in the upcoming list. Build works out
 * a shared card width and the x position of each slot, and passes them to the two card builders.
 * Picking a real card stores it in the session and switches to the girl selection screen; upcoming
 * cards only show a tooltip.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>Кто ты: выбор героя.</summary>
    public class CharacterSelectScreen : GameScreen
    {
        /// <summary>
        /// Placeholder heroes that are not in the database yet; they always take the slots after
        /// the real characters.
        /// </summary>
        private static readonly (string id, string name, string emoji, string line)[] Upcoming =
        {
            ("deputy", "Депутат", "🎩", "Обещает всё и сразу. Выполнять — потом"),
            ("zoomer", "Зумер", "📱", "Отвечает мемами. Ссору проводит в телефоне"),
        };

        /// <summary>
        /// Both card kinds use this height and vertical centre, so real and upcoming cards line up
        /// in one row.
        /// </summary>
        private const float CardH = 720f, CardY = -30f; // одна отметка на все карточки

        public override void Build()
        {
            Backdrop("bg_main_menu", 0.55f);
            Header("Кто ты?", 440f);
            // Null entries are dropped so they neither get a card nor count toward the width
            // calculation below.
            var all = GameSession.Db.characters.Where(c => c != null).ToList();
            int n = all.Count + Upcoming.Length;
            // Cards share 1840 units minus 26-unit gaps, capped at 490 each; with 4 cards (1840 -
            // 78) / 4 = 440.5, with 3 cards 596 is capped to 490.
            float w = Mathf.Min(490f, (1840f - 26f * (n - 1)) / n);
            // With 3 cards of 490: total = 1470 + 52 = 1522 and left = -761, so X gives -516, 0
            // and 516, and the row is centred on zero.
            float total = n * w + (n - 1) * 26f, left = -total / 2f;
            float X(int i) => left + w / 2f + i * (w + 26f);
            for (int i = 0; i < all.Count; i++) BuildCard(all[i], X(i), w);
            for (int i = 0; i < Upcoming.Length; i++) BuildUpcoming(Upcoming[i], X(all.Count + i), w);
            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_Back", "←", Theme.PanelDark, () => Go<MainMenuScreen>(), 40)),
                UIKit.LeftX(140f), UIKit.BottomY(80f), 140f, 80f);
        }

        /// <summary>
        /// Every child is placed from the card's top edge (portrait strip 240, name at 252,
        /// description at 310, perks at 388, button at 628), so all positions assume the 720 card
        /// height.
        /// </summary>
        private void BuildCard(CharacterData c, float x, float w)
        {
            var card = UIKit.ClickArea(Root, "Pick_" + c.id, Theme.Panel, () => Pick(c)).transform;
            UIKit.Center(UIKit.Rt(card), x, CardY, w, CardH);
            UIKit.Portrait(UIKit.TopStrip(UIKit.Panel(card, "Top", c.color, false).rectTransform, 240f),
                c.portrait, c.emoji, 150f);
            var name = UIKit.Label(card, "Name", c.displayName, 42f, Theme.Text, TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Place(name.rectTransform, 16f, 252f, w - 32f, 56f);
            // The name stays on one line and shrinks from 42 down to 24 to fit the width w - 32
            // instead of wrapping.
            name.textWrappingMode = TextWrappingModes.NoWrap;
            name.enableAutoSizing = true;
            name.fontSizeMin = 24f;
            name.fontSizeMax = 42f;
            UIKit.Place(UIKit.Label(card, "Description", c.description, 24f, Theme.TextMuted).rectTransform, 24f, 310f, w - 48f, 70f);
            UIKit.IconList(card, c.perks, 22f, 388f, w - 40f, 80f, 27f);
            // The "pick" badge is centred by offsetting half its 260 width from the card's middle;
            // the whole card is the click area, not this badge.
            var hint = UIKit.Place(UIKit.Panel(card, "PickHint", Theme.Accent, false).rectTransform,
                w / 2f - 130f, 628f, 260f, 64f);
            UIKit.Stretch(UIKit.Label(hint, "Text", "Выбрать", 30f, UIKit.TextOn(Theme.Accent), TextAlignmentOptions.Center, FontStyles.Bold).rectTransform,
                0, 0, 0, 0);
        }

        /// <summary>Скоро — тех же габаритов, но неактивная и помеченная. Светится только то, что можно выбрать.</summary>
        private void BuildUpcoming((string id, string name, string emoji, string line) c, float x, float w)
        {
            // A plain panel, not a ClickArea, so clicking an upcoming card does nothing; its
            // "Soon_" name prefix keeps it apart from the "Pick_" cards.
            var back = UIKit.Panel(Root, "Soon_" + c.id, new Color(0.82f, 0.8f, 0.84f), true);
            var card = back.transform;
            UIKit.Center(UIKit.Rt(card), x, CardY, w, CardH);
            TooltipTrigger.Attach(back, () => "Этот герой ещё в разработке");
            // No portrait sprite is passed, so only the emoji is drawn, and the next line dims it
            // to 45% opacity.
            var top = UIKit.Portrait(UIKit.TopStrip(UIKit.Panel(card, "Top",
                new Color(0.55f, 0.53f, 0.6f), false).rectTransform, 240f), null, c.emoji, 150f);
            top.color = new Color(1, 1, 1, 0.45f);
            var name = UIKit.Label(card, "Name", c.name, 42f, Theme.TextMuted, TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Place(name.rectTransform, 16f, 252f, w - 32f, 56f);
            name.textWrappingMode = TextWrappingModes.NoWrap;
            UIKit.Place(UIKit.Label(card, "Description", c.line, 24f, Theme.TextMuted).rectTransform, 20f, 312f, w - 40f, 70f);
            var ribbon = UIKit.Panel(card, "Soon", Theme.Accent, false);
            UIKit.Place(ribbon.rectTransform, w / 2f - 150f, 440f, 300f, 90f);
            // The "Soon" ribbon is tilted 6 degrees so it reads as a stamp across the card.
            ribbon.rectTransform.localEulerAngles = new Vector3(0, 0, 6f);
            UIKit.Stretch(UIKit.Label(ribbon.transform, "Text", "Скоро", 40f, UIKit.TextOn(Theme.Accent), TextAlignmentOptions.Center, FontStyles.Bold).rectTransform,
                0, 0, 0, 0);
            UIKit.Place(UIKit.Label(card, "Hint", "в разработке", 24f, Theme.TextMuted, TextAlignmentOptions.Center, FontStyles.Italic).rectTransform,
                20f, 636f, w - 40f, 48f);
        }

        private static void Pick(CharacterData c)
        {
            // The chosen character is stored in the session before the screen switches.
            GameSession.PendingCharacter = c;
            Go<GirlSelectScreen>();
        }
    }
}
