/*
 * Lists every non-null girl from the database as a clickable card in one centred row. Clicking a
 * card starts a run with her and the pending hero, then moves to the meeting screen. Card width
 * shrinks so the cards plus 36-unit gaps fit in 1840 units, and is capped at 520. Each card stacks
 * a portrait strip, name, difficulty badge, description, one chip per trait and a final chip for
 * the randomised rest.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    public class GirlSelectScreen : GameScreen
    {
        public override void Build()
        {
            Backdrop("bg_main_menu", 0.55f);
            Header("С кем ты?", 440);

            var girls = GameSession.Db.girls.Where(g => g != null).ToList();
            // With 3 girls, (1840-72)/3 ≈ 589 is capped to 520 and the span is 3·520+72 = 1632.
            // The loop then puts the card centres at -556, 0 and 556.
            float w = Mathf.Min(520f, (1840f - 36 * (girls.Count - 1)) / girls.Count);
            float span = girls.Count * w + (girls.Count - 1) * 36;

            for (int i = 0; i < girls.Count; i++)
                BuildCard(girls[i], -span / 2 + w / 2 + i * (w + 36), w);

            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_Back", "←", Theme.PanelDark, () => Go<CharacterSelectScreen>(), 40)),
                UIKit.LeftX(140), UIKit.BottomY(80), 140, 80);
        }

        private void BuildCard(GirlData g, float x, float w)
        {
            var card = UIKit.ClickArea(Root, "Pick_" + g.id, Theme.Panel, () => Pick(g)).transform;
            UIKit.Center(UIKit.Rt(card), x, -20, w, 640);
            var top = UIKit.TopStrip(UIKit.Panel(card, "Top", g.color, false).rectTransform, 240, 0, 0);
            UIKit.Portrait(top, g.portrait, g.emoji, 150);
            UIKit.Place(UIKit.Label(card, "Name", g.displayName, 44, Theme.Text, TextAlignmentOptions.Center, FontStyles.Bold).rectTransform,
                16, 250, w - 32, 56);
            UIKit.Stretch(UIKit.Label(UIKit.Place(UIKit.Panel(card, "Difficulty", g.color, false).rectTransform, w / 2 - 110, 310, 220, 44),
                "Text", g.difficultyName, 26, UIKit.TextOn(g.color), TextAlignmentOptions.Center, FontStyles.Bold).rectTransform, 0, 0, 0, 0);
            var desc = UIKit.Label(card, "Description", g.description, 24, Theme.TextMuted, TextAlignmentOptions.Center);
            UIKit.Place(desc.rectTransform, 24, 366, w - 48, 70);

            // Trait rows start below the description, which ends at 366+70 = 436, and step 52 each
            // (44 tall plus an 8 gap). The random chip takes the next free row.
            float rowY = 446;
            foreach (var t in g.traits.Where(t => t != null))
            {
                var row = UIKit.Place(UIKit.NewRect("Trait", card), 0, rowY, w, 44);
                UIKit.Chips(row, new System.Collections.Generic.List<(string, string, Color)> {(t.title + "  " + t.Summary(), null, Theme.Hex("F3E3D8"))}, 44, 24, true);
                rowY += 52;
            }
            var rand = UIKit.Place(UIKit.NewRect("Random", card), 0, rowY, w, 44);
            UIKit.Chips(rand, new System.Collections.Generic.List<(string, string, Color)> {("🎲 " + Names.Unknown + Names.Unknown + Names.Unknown, "Остальное — каждый раз новое", Theme.Hex("E9E0EC"))}, 44, 24, true);
        }

        private static void Pick(GirlData g)
        {
            // Falls back to the first database character when PendingCharacter is null.
            GameSession.StartRun(GameSession.PendingCharacter != null ? GameSession.PendingCharacter : GameSession.Db.characters[0], g);
            Go<MeetScreen>();
        }
    }
}
