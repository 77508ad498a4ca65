/*
 * Builds the top HUD strip, which holds the day, a dossier button, an optional relation bar, money
 * and a settings button, and also the settings modal. RunHud.Create builds the strip once and
 * calls Refresh. Refresh reads GameSession.Run and has to be called again whenever those values
 * change. SettingsOverlay.Show puts a dimmed full-screen blocker over the given parent with a
 * sheet on it. Its sliders write Settings as they move, and "Готово" saves PlayerPrefs and
 * destroys the whole overlay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    public class RunHud : MonoBehaviour
    {
        private TextMeshProUGUI day, money;
        /// <summary>
        /// Null when the HUD is built with showRelation false; Refresh checks for this.
        /// </summary>
        private ProgressBar relation;

        public static RunHud Create(Transform parent, bool showRelation = true)
        {
            var bar = UIKit.ArtPanel(parent, "Hud", "panel_dark", Theme.PanelDark, 2.2f, raycast: false);
            var r = bar.rectTransform;
            UIKit.TopStrip(r, 84, 14, 20);
            var hud = bar.gameObject.AddComponent<RunHud>();
            var left = new Vector2(0, 0.5f);
            var right = new Vector2(1, 0.5f);
            hud.day = UIKit.Label(bar.transform, "Day", "", 34f, Theme.TextLight, TextAlignmentOptions.Left, FontStyles.Bold);
            UIKit.Anchor(hud.day.rectTransform, left, left, 28, 0, 290, 70);
            // With no wrapping, autosizing shrinks a long day text from 34 down to 20 pt to fit
            // the 290-unit width.
            hud.day.textWrappingMode = TextWrappingModes.NoWrap;
            hud.day.enableAutoSizing = true; hud.day.fontSizeMin = 20f; hud.day.fontSizeMax = 34f;
            var dossier = UIKit.Btn(bar.transform, "Btn_Dossier", "📋 Досье", Theme.Accent, () =>
            {
                // The current screen is looked up at click time, and nothing happens without one.
                // The fight is passed only when that screen is a FightScreen.
                var s = Game.Instance.Current;
                if (s == null) return;
                DossierView.ShowOverlay(s.Root, (s as FightScreen)?.Fight);
            }, 28);
            UIKit.Anchor(dossier.Rt(), left, left, 330, -2, 200, 62);
            if (showRelation)
            {
                hud.relation = ProgressBar.Create(bar.transform, "Relation", Theme.Spark, Theme.Background);
                UIKit.Anchor(hud.relation.Rt(), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), 0, 0, 620, 48);
                // The tooltip goes on the background panel image, the GameObject that carries the
                // ProgressBar.
                TooltipTrigger.Attach(hud.relation.GetComponent<Image>(), () => "🔥 Отношения. Погаснут — она уйдёт");
            }
            hud.money = UIKit.Label(bar.transform, "Money", "", 34f, Theme.Energy, TextAlignmentOptions.Right, FontStyles.Bold);
            UIKit.Anchor(hud.money.rectTransform, right, right, -28, 0, 250, 70);
            var settings = UIKit.Btn(bar.transform, "Btn_Settings", "⚙\uFE0F", Theme.PanelDark, () =>
            {
                var s = Game.Instance.Current;
                if (s != null) SettingsOverlay.Show(s.Root);
            }, 34);
            // The button sits 290 from the right edge, just left of the money label, which covers
            // 28 to 278, leaving a 12-unit gap.
            UIKit.Anchor(settings.Rt(), right, right, -290, -2, 76, 62);
            hud.Refresh();
            return hud;
        }

        public void Refresh()
        {
            var run = GameSession.Run;
            // Without a run the texts keep their previous content, which is empty on first build.
            if (run == null) return;
            // When daysToWin is zero or less the total is left out; day 3 of 10 gets the suffix
            // "/10".
            string of = run.balance.daysToWin > 0 ? $"/{run.balance.daysToWin}" : "";
            day.text = run.tutorial ? "🎓 Обучение" : $"{Names.Day} День {run.day}{of}" + (run.IsBossDay ? "  👑" : "");
            // The explicit label replaces the bar's default "current/max" text.
            if (relation != null) relation.Set(run.relation, run.balance.maxRelation, $"{Names.Relation} {run.relation}");
            money.text = $"{run.character.currencyIcon} {run.money}";
        }
    }

    /// <summary>Настройки: музыка, звуки, полный экран.</summary>
    public static class SettingsOverlay
    {
        private const float W = 760f, H = 500f;

        public static void Show(Transform parent)
        {
            Sfx.Play("popup", 1f, 1f, 0.04f, 0.05f);
            // The raycast-blocking dim layer stops clicks from reaching anything beneath, and last
            // sibling draws it on top.
            var dim = UIKit.Img(parent, "SettingsOverlay", Theme.Dim, raycast: true);
            UIKit.Stretch(dim.rectTransform, 0, 0, 0, 0);
            dim.transform.SetAsLastSibling();
            var box = UIKit.Center(UIKit.Sheet(dim.transform, "Box", raycast: true).rectTransform, 0, 20, W, H);
            // A 24-unit margin leaves an inner width of 712.
            float m = 24f, inner = W - m * 2;
            UIKit.Place(UIKit.Label(box, "Title", "⚙\uFE0F Настройки", 48f, Theme.Text, TextAlignmentOptions.Center, FontStyles.Bold).rectTransform, m, m, inner, 60);
            VolumeRow(box, "🎵 Музыка", Settings.MusicVolume, v => Settings.MusicVolume = v, m + 90, null);
            // The sound sample plays on release rather than on every drag step, so the new level
            // is heard once.
            VolumeRow(box, "🔊 Звуки", Settings.SfxVolume, v => Settings.SfxVolume = v, m + 180, () => Sfx.Play("coin", 1f, 1f, 0f, 0.15f));
            var full = UIKit.Btn(box, "Btn_Fullscreen", FullscreenText(), Theme.PanelDark, null, 30);
            UIKit.Place(full.Rt(), m, m + 280, inner, 76);
            // The toggle keeps its own flag because a change to Screen.fullScreen only takes
            // effect later, so reading it back at once could return the old state.
            bool fullscreen = Screen.fullScreen;
            full.onClick.AddListener(() => { fullscreen = !fullscreen; Screen.fullScreen = fullscreen; UIKit.Caption(full).text = FullscreenText(fullscreen); });
            // x 220 centres the 320-wide button in the 760-wide box; y is 500-24-80 = 396.
            UIKit.Place(UIKit.Btn(box, "Btn_CloseSettings", "Готово", Theme.Accent, () => { PlayerPrefs.Save(); Object.Destroy(dim.gameObject); }, 34).Rt(), 220, H - m - 80, 320, 80);
        }

        /// <summary>
        /// The optional state lets the caller show the new value before Screen.fullScreen reports
        /// it.
        /// </summary>
        private static string FullscreenText(bool? state = null) => (state ?? Screen.fullScreen) ? "🖥\uFE0F Во весь экран: да" : "🖥\uFE0F Во весь экран: нет";

        private static void VolumeRow(RectTransform box, string title, float value, System.Action<float> onChange, float y, System.Action onRelease)
        {
            float m = 24f, inner = W - m * 2;
            UIKit.Place(UIKit.Label(box, "Label", title, 32f, Theme.Text, TextAlignmentOptions.Left, FontStyles.Bold).rectTransform, m, y, 220, 64);
            var percent = UIKit.Label(box, "Percent", "", 30, Theme.TextMuted, TextAlignmentOptions.Right, FontStyles.Bold);
            UIKit.Place(percent.rectTransform, W - m - 100, y, 100, 64);
            var slider = UIKit.Slider(box, "Slider_" + title, value);
            // The slider runs from 254 to 616, which leaves 20 units before the percent label at
            // 636.
            UIKit.Place(slider.Rt(), m + 230, y + 14, inner - 230 - 120, 36);
            // A value of 0.75 shows as "75%".
            percent.text = $"{Mathf.RoundToInt(value * 100)}%";
            slider.onValueChanged.AddListener(v => { onChange(v); percent.text = $"{Mathf.RoundToInt(v * 100)}%"; });
            if (onRelease != null) slider.gameObject.AddComponent<PointerUpRelay>().onUp = onRelease;
        }

        /// <summary>
        /// Forwards pointer-up from the slider, because Slider itself exposes only onValueChanged.
        /// </summary>
        private class PointerUpRelay : MonoBehaviour, UnityEngine.EventSystems.IPointerUpHandler
        {
            public System.Action onUp;
            public void OnPointerUp(UnityEngine.EventSystems.PointerEventData e) => onUp?.Invoke();
        }
    }
}
