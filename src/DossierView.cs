/*
 * Lays out the dossier screens. BuildHer lists her traits, hiding the unknown ones, and BuildMine
 * lists the player's perks or passive, the evening effect and the active ×2 and shield. Each
 * rebuilds a panel from scratch and returns the content height so the caller can size the panel.
 * ShowOverlay calls both with the detailed layout, resizes the two sheets from the returned
 * heights and aligns their top edges. Explain produces the per-reaction text that appears inline
 * in detailed rows and as a tooltip in compact ones.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    // Her dossier and my side of the evening: as panels and as a full-screen overlay.
    public static class DossierView
    {
        static readonly Color LikeRow = Theme.Hex("E3F2DF");
        static readonly Color DislikeRow = Theme.Hex("F8DDDD");
        static readonly Color HiddenRow = Theme.Hex("E9E0EC");
        static readonly Color NeutralRow = Theme.Hex("F3E3D8");

        public static float BuildHer(RectTransform panel, RunState run, float w, bool detailed)
        {
            // The previous rows are destroyed first, so the panel can be rebuilt repeatedly.
            foreach (Transform child in panel) Object.Destroy(child.gameObject);
            float y = 24, pad = 24;

            UIKit.Place(UIKit.Label(panel, "Title", run.girlName, detailed ? 40 : 34,
                Theme.Text, TextAlignmentOptions.Center, FontStyles.Bold).rectTransform, pad, y - 6, w - pad * 2, 48);
            UIKit.Place(UIKit.Label(panel, "Type", run.girl.displayName + " · " + run.girl.difficultyName, 22,
                Theme.TextMuted, TextAlignmentOptions.Center, FontStyles.Normal).rectTransform, pad, y + 40, w - pad * 2, 30);

            float rowTop = y + 82;
            float rowH = detailed ? 78f : 54f;
            foreach (var tr in run.Dossier)
            {
                BuildTraitRow(panel, run, tr, pad, rowTop, w - pad * 2, rowH, detailed);
                rowTop += rowH + 8;
            }
            // The return value is the content height. Example: three compact rows start at 106,
            // step 62 to 292, and give 292 − 8 + 24 = 308; an empty dossier gives 122.
            return rowTop - 8 + pad;
        }

        static void BuildTraitRow(RectTransform panel, RunState run, TraitData trait,
            float x, float y, float w, float h, bool detailed)
        {
            bool known = run.IsKnown(trait);
            bool dislike = trait.reactions.Any(r => !r.like);   // any reaction she dislikes tints the row
            var line = UIKit.Panel(panel, "Line", !known ? HiddenRow : dislike ? DislikeRow : LikeRow, true);
            UIKit.Place(line.rectTransform, x, y, w, h);

            // Unknown traits show only a placeholder and the remembered hint in a tooltip; title,
            // icons and explanation are not built.
            if (!known)
            {
                UIKit.Stretch(UIKit.Label(line.transform, "Unknown", Names.Unknown + " ? ? ?", 24, Theme.TextMuted, TextAlignmentOptions.Left, FontStyles.Normal).rectTransform, 14, 0, 14, 0);
                // Copied into a local so the tooltip closure keeps only the hint string.
                string hint = trait.hint;
                TooltipTrigger.Attach(line, () => string.IsNullOrEmpty(hint) ? "Ещё не знаешь" : "Она как-то сказала: «" + hint + "»");
                return;
            }

            // The icon column is at most 120 wide; for a 592-wide row 0.34 × 592 = 201.28, so 120
            // is used.
            float iconsW = Mathf.Min(120f, w * 0.34f);
            var title = UIKit.Label(line.transform, "Title", trait.title, detailed ? 26 : 22, Theme.Text, TextAlignmentOptions.Left, FontStyles.Bold);
            UIKit.Place(title.rectTransform, 14, detailed ? 6 : 3, w - iconsW - 28, detailed ? 36 : 48);
            title.enableAutoSizing = true; title.fontSizeMin = 13; title.fontSizeMax = detailed ? 26 : 22;

            var icons = UIKit.Label(line.transform, "Icons", trait.Summary(), detailed ? 30 : 26, Theme.Text,
                TextAlignmentOptions.Right, FontStyles.Bold);
            UIKit.Place(icons.rectTransform, w - iconsW - 14, 3, iconsW, h - 6);
            icons.enableAutoSizing = true; icons.fontSizeMin = 14; icons.fontSizeMax = detailed ? 30 : 26;

            string explain = Explain(trait);
            // The detailed layout shows the explanation on a second line; the compact layout moves
            // it into a tooltip.
            if (detailed)
            {
                var ex = UIKit.Label(line.transform, "Explain", explain, 20, Theme.TextMuted,
                    TextAlignmentOptions.Left, FontStyles.Normal);
                UIKit.Place(ex.rectTransform, 14, 42, w - iconsW - 28, 30);
                ex.textWrappingMode = TextWrappingModes.NoWrap;
                ex.enableAutoSizing = true; ex.fontSizeMin = 12; ex.fontSizeMax = 20;
            }
            else
                TooltipTrigger.Attach(line, () => explain);
        }

        public static string Explain(TraitData trait)
        {
            // Falls back to a bonus of 5 when no database or balance settings are loaded.
            int bonus = GameDatabase.Instance != null && GameDatabase.Instance.balance != null
                ? GameDatabase.Instance.balance.likeBonus : 5;
            // One clause per reaction, joined by a comma and two spaces: liked ones state the
            // bonus, disliked ones say the card will not work.
            return string.Join(",  ", trait.reactions.Select(r =>
                r.like ? string.Format("{0} — сильнее на {1}", r.Icons(), bonus)
                       : r.Icons() + " — не сработает"));
        }

        // The half of the screen with my move: the perks, the evening effect, the ×2 and the shield.
        public static float BuildMine(RectTransform panel, RunState run, float w, Fight fight, bool withPerks)
        {
            foreach (Transform child in panel) Object.Destroy(child.gameObject);
            float y = 24, pad = 24;
            UIKit.Place(UIKit.Label(panel, "Title", "Ты · " + run.character.displayName, 32, Theme.Text,
                TextAlignmentOptions.Center, FontStyles.Bold).rectTransform, pad, y - 6, w - pad * 2, 44);

            // Each row is its text, an optional tooltip and a fill colour, laid out in one pass
            // below.
            var rows = new System.Collections.Generic.List<(string text, string tip, Color fill)>();

            // The perk list and the passive description are alternatives: the overlay shows perks,
            // the compact panel shows the passive.
            if (withPerks)
                foreach (var p in run.character.perks.Where(p => !string.IsNullOrEmpty(p)))
                    rows.Add((p, null, NeutralRow));
            else if (run.character.passive != null)
                rows.Add(("✨ " + run.character.passive.description, "Умение героя: работает каждый вечер", NeutralRow));

            var e = run.eveningEffect;
            if (e != null)
            {
                // The evening effect counts as a bonus when today's stars reach the buff
                // threshold, otherwise as a penalty, and is tinted to match.
                bool good = run.starsToday >= run.balance.starsForBuff;
                string why = good ? "Бонус за отличную смену — только на этот вечер"
                                  : "Штраф за плохую смену — только на этот вечер";
                rows.Add((withPerks ? e.emoji + " " + e.title + ": " + e.Effect() : e.emoji + " " + e.Effect(),
                    "<b>" + e.title + "</b>\n" + why, good ? LikeRow : DislikeRow));
            }
            if (fight != null && fight.DoubleUp)
                rows.Add(("🕯️ Следующая карта ×2", "Действует, пока не сыграешь карту", LikeRow));
            if (fight != null && fight.ShieldUp)
                rows.Add(("🎧 Её следующий удар ½", "Действует на одну её реплику", LikeRow));
            // A placeholder row keeps the panel from being empty.
            if (rows.Count == 0)
                rows.Add(("Пока ничего особенного", null, HiddenRow));

            float rowTop = y + 46;
            foreach (var (text, tip, fill) in rows)
            {
                var line = UIKit.Panel(panel, "Line", fill, true);
                float rowH = withPerks ? 64f : 56;
                UIKit.Place(line.rectTransform, pad, rowTop, w - pad * 2, rowH);
                var t = UIKit.Label(line.transform, "Text", text, 24, Theme.Text, TextAlignmentOptions.Left, FontStyles.Bold);
                UIKit.Stretch(t.rectTransform, 14, 2, 14, 2);
                t.enableAutoSizing = true; t.fontSizeMin = 15; t.fontSizeMax = 24;
                if (!string.IsNullOrEmpty(tip))
                    TooltipTrigger.Attach(line, () => tip);
                rowTop += rowH + 8;
            }
            // Height uses the same formula as BuildHer, with rows starting at 70.
            return rowTop - 8 + pad;
        }

        public static void ShowOverlay(Transform parent, Fight fight = null)
        {
            var run = GameSession.Run;
            // Nothing opens when there is no current run.
            if (run == null) return;
            Sfx.Play("popup", 1f, 1f, 0.04f, 0.05f);
            var dim = UIKit.Img(parent, "DossierOverlay", Theme.Dim, null, true);
            UIKit.Stretch(dim.rectTransform, 0, 0, 0, 0);
            // Placed last among its siblings so the overlay draws above the rest of the screen.
            dim.transform.SetAsLastSibling();
            // A button without transition on the dim layer turns a click on it into a close.
            var closer = dim.gameObject.AddComponent<Button>();   // a click anywhere shuts the overlay
            closer.transition = Selectable.Transition.None;
            closer.onClick.AddListener(() => Object.Destroy(dim.gameObject));

            // Two sheets, side by side. Height is taken from the content; their top edges are aligned.
            float left = -600f;
            var her = UIKit.Sheet(dim.transform, "Her", true).rectTransform;
            UIKit.Center(her, left + 320, 30, 640, 760);
            float hh = BuildHer(her, run, 640, true);
            her.sizeDelta = new Vector2(640, Mathf.Max(hh, 300));

            var mine = UIKit.Sheet(dim.transform, "Mine", true).rectTransform;
            // With left at −600, her 640-wide sheet spans −600 to 40 and this 520-wide sheet spans
            // 80 to 600, leaving a 40-unit gap.
            UIKit.Center(mine, left + 640 + 40 + 260, 30, 520, 600);
            float mh = BuildMine(mine, run, 520, fight, true);
            mine.sizeDelta = new Vector2(520, Mathf.Max(mh, 300));

            float tallest = Mathf.Max(her.sizeDelta.y, mine.sizeDelta.y);
            // Each sheet's centre is put half its height below a shared top. Example: heights 700
            // and 400 give top 380, centres at 30 and 180, and both top edges at 380.
            float top = tallest / 2f + 30f;
            her.anchoredPosition = new Vector2(her.anchoredPosition.x, top - her.sizeDelta.y / 2f);
            mine.anchoredPosition = new Vector2(mine.anchoredPosition.x, top - mine.sizeDelta.y / 2f);

            UIKit.Center(UIKit.Rt(UIKit.Btn(dim.transform, "Btn_CloseDossier", "Закрыть", Theme.Accent,
                () => Object.Destroy(dim.gameObject), 32)), 0, UIKit.BottomY(86), 300, 86);
        }
    }
}
