/*
 * Runs one work shift. Build takes the day's work, creates a frame with a timer bar, an earnings
 * label and a game area that the work asset fills via Create, and covers it with an intro dialog
 * listing the rules. The shift starts only when the intro button is pressed, and Update refreshes
 * the top bar while the game runs. When the game raises Ended, earnings go to Run.FinishWork, star
 * sounds play, and a result dialog shows stars, summary, items brought home and the evening
 * effect. Its button leads to the kitchen or the shop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>Working shift: duration bar on top, the minigame in the middle, earnings counter.</summary>
    public class WorkScreen : GameScreen
    {
        const float DialogW = 1040f;
        const float DialogH = 700f;

        RunHud hud;
        WorkGame game;
        ProgressBar timer;
        TextMeshProUGUI earned;
        Transform frame;
        GameObject intro;

        public override void Build()
        {
            Backdrop("bg_restaurant_kitchen", 0.3f);
            hud = RunHud.Create(Root);

            // A Unity truthiness check: PickWork is used only when todayWork is null or destroyed.
            var w = Run.todayWork ? Run.todayWork : Run.PickWork();
            Header(Names.Day + " " + w.title, 395f);

            // Task window.
            frame = UIKit.Panel(Root, "WorkFrame", Theme.BackgroundAlt).transform;
            UIKit.Center(UIKit.Rt(frame), 0f, -60f, 1800f, 800f);

            var top = new Vector2(0.5f, 1f);
            timer = ProgressBar.Create(frame, "Timer", Theme.Energy);
            UIKit.Anchor(UIKit.Rt(timer), top, top, 0f, -16f, 900f, 48f);

            earned = UIKit.Label(frame, "Earned", "", 40f, Theme.Good, TextAlignmentOptions.Right, FontStyles.Bold);
            UIKit.Anchor(earned.rectTransform, Vector2.one, Vector2.one, -30f, -12f, 420f, 56f);

            var gameArea = UIKit.Stretch(UIKit.NewRect("GameArea", frame), 20f, 80f, 20f, 20f);
            game = w.Create(gameArea, Run);
            // Subscribed before the intro appears, so the end of any shift is caught.
            game.Ended += OnShiftEnded;

            // Each rules line becomes one entry. Blank lines are removed after the two fixed lines
            // are appended.
            var instructions = new List<string>(w.rules.Split('\n'));
            instructions.Add($"{Names.Timer} На смену {w.duration:0} секунд");
            instructions.Add($"{Names.Star} Больше заработаешь — больше звёзд. Три звезды — бонус на вечер");
            instructions.RemoveAll(string.IsNullOrWhiteSpace);

            var rect = Dialog("Intro", w.title, "Btn_StartWork", "Поехали!", StartShift, out intro);
            // Row height is min(78, 410/count): 4 entries get 78, 7 entries get about 58.6.
            UIKit.IconList(rect, instructions, 70f, 118f, 900f,
                Mathf.Min(78f, 410f / instructions.Count), 32f, Theme.Text);
            // Fills the bar and counter before the shift starts, since Update refreshes only while
            // the game is running.
            RefreshTop();
        }

        void Update()
        {
            if (game != null && game.Running) RefreshTop();
        }

        void RefreshTop()
        {
            // CeilToInt makes 0.2 s left show as 1.
            timer.Set(game.TimeLeft, game.Data.duration, $"{Names.Timer} {Mathf.CeilToInt(game.TimeLeft)}");
            earned.text = $"+{game.Earned} {Run.character.currencyIcon}";
        }

        void StartShift()
        {
            // Destroying the veil removes the whole intro dialog.
            Destroy(intro);
            Sfx.Play("go");
            game.StartShift();
        }

        void OnShiftEnded()
        {
            // One last refresh, because Update stops once Running turns false.
            RefreshTop();
            Sfx.Play("time_up", 1f, 1f, 0.04f, 0.05f);
            // starsToday, broughtToday and eveningEffect are read only after this call.
            Run.FinishWork(game.Earned);
            StartCoroutine(StarSounds(Run.starsToday));
            hud.Refresh();

            // The kitchen route needs a ChefShopData with at least one recipe; a null shop fails
            // the pattern and leads to the shop.
            bool kitchen = Run.character.shop is ChefShopData chef && chef.recipes.Count > 0;
            var rect = Dialog("Result", "Смена окончена!",
                kitchen ? "Btn_ToKitchen" : "Btn_ToShop",
                kitchen ? "🍳 На кухню →" : "🛒 В магазин →",
                () => { if (kitchen) Go<KitchenScreen>(); else Go<ShopScreen>(); },
                out var dialog);

            // Three star labels at x 310, 450 and 590. With 2 stars, the first two are filled and
            // the third is empty.
            for (int i = 0; i < 3; i++)
                UIKit.Place(UIKit.Label(rect, "Star", i < Run.starsToday ? Names.Star : Names.StarEmpty,
                    96f, Color.white).rectTransform, 310f + i * 140f, 104f, 140f, 120f);

            // Each entry shows as emoji×count, with entries separated by three spaces.
            var brought = Run.broughtToday.Count > 0
                ? "🧊 Домой: " + string.Join("   ", Run.broughtToday.Select(p => $"{p.Key.emoji}×{p.Value}"))
                : "";
            UIKit.Place(UIKit.Label(rect, "Earned", $"Заработал  <b>+{game.Earned}</b> {Run.character.currencyIcon}",
                42f, Theme.Text).rectTransform, 40f, 228f, 960f, 56f);
            if (!string.IsNullOrEmpty(game.Summary))
                UIKit.Place(UIKit.Label(rect, "Summary", game.Summary, 28f, Theme.TextMuted).rectTransform,
                    40f, 284f, 960f, 40f);
            if (brought.Length > 0)
                UIKit.Place(UIKit.Label(rect, "Brought", brought, 32f, Theme.Hex("23794A"), TextAlignmentOptions.Center, FontStyles.Bold).rectTransform,
                    40f, 326f, 960f, 44f);

            var evening = Run.eveningEffect;
            bool buff = Run.starsToday >= Run.balance.starsForBuff;
            // Neutral when there is no evening effect, green when stars reach starsForBuff, red
            // otherwise. The caption's text colour follows the same rule.
            var sheet = UIKit.Panel(rect, "Evening",
                evening == null ? Theme.Hex("EFE6EE") : buff ? Theme.Hex("DDF1E3") : Theme.Hex("F8DDDD"));
            UIKit.Place(sheet.rectTransform, 110f, 384f, 820f, 112f);
            var text = evening == null
                ? $"{Names.Evening} Вечер обычный: без бонусов и штрафов"
                : $"{evening.emoji} <b>{evening.title}</b>\n<size=80%>вечером: {evening.Effect()}</size>";
            var caption = UIKit.Label(sheet.transform, "Text", text, 34f,
                evening == null ? Theme.TextMuted : buff ? Theme.Hex("23794A") : Theme.Hex("B03A2E"),
                TextAlignmentOptions.Center);
            UIKit.Stretch(caption.rectTransform, 20f, 8f, 20f, 8f);
            caption.enableAutoSizing = true;
            caption.fontSizeMin = 18f;
            caption.fontSizeMax = 34f;
        }

        /// <summary>
        /// Waits 0.5 s in scaled time, then plays one sound per star. The third argument rises by
        /// 0.12 each time. With no stars, "fail" plays instead.
        /// </summary>
        IEnumerator StarSounds(int stars)
        {
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < stars; i++)
            {
                Sfx.Play("star", 1f, 1f + i * 0.12f, 0f, 0f);
                yield return new WaitForSeconds(0.28f);
            }
            if (stars == 0)
                Sfx.Play("fail", 1f, 1f, 0.04f, 0.05f);
        }

        /// <summary>A centered parchment sheet over a dimmed screen.</summary>
        RectTransform Dialog(string name, string title, string buttonName, string buttonText,
            System.Action onClick, out GameObject root)
        {
            // Parented to the frame, not Root. The veil is returned as root, so destroying it
            // removes the dialog.
            var veil = UIKit.Img(frame, name, Theme.Dim, null, true);
            UIKit.Stretch(veil.rectTransform, 0f, 0f, 0f, 0f);
            root = veil.gameObject;
            var rect = UIKit.Sheet(veil.transform, "Box", false).rectTransform;
            UIKit.Center(rect, 0f, 0f, DialogW, DialogH);

            UIKit.Place(UIKit.Label(rect, "Title", title, 56f, Theme.Text,
                TextAlignmentOptions.Center, FontStyles.Bold).rectTransform, 30f, 28f, 980f, 72f);

            // Sits near the bottom of the 700-high sheet, from y 544 to 640.
            UIKit.Place(UIKit.Rt(UIKit.Btn(rect, buttonName, buttonText, Theme.Accent, onClick, 38f)),
                270f, 544f, 500f, 96f);
            return rect;
        }
    }
}
