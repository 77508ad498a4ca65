/*
 * Builds the title screen: a logo image or a text fallback, play, tutorial, settings and quit
 * buttons, and a version label in the corner. On a launch where the tutorial flag in PlayerPrefs
 * is still 0 and autopilot is not requested, it overlays a prompt offering the tutorial. The flag
 * uses the same key FightScreen exposes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    public class MainMenuScreen : GameScreen
    {
        public override void Build()
        {
            Backdrop("bg_main_menu");
            // A null result switches to header and subtitle text in place of the image.
            var logo = UIKit.Picture(Root, "Logo", "logo_title", true);
            if (logo != null) UIKit.Center(logo.rectTransform, 0, 215, 1000, 372);
            else
            {
                Header("Милые бранятся", 260, 120, Theme.Accent);
                Sub(Names.Relation + " Не дай погаснуть", 150, 44);
            }

            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_Play", "Играть", Theme.Accent, () => Go<CharacterSelectScreen>(), 52)), 0, -150, 460, 130);
            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_Tutorial", "🎓 Обучение", Theme.PanelDark, StartTutorial, 34)), -192, -295, 360, 90);
            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_Settings", "⚙\uFE0F Настройки", Theme.PanelDark, () => SettingsOverlay.Show(Root), 34)), 192, -295, 360, 90);
            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_Quit", "Выход", Theme.PanelDark, Quit, 34)), 0, UIKit.BottomY(90), 360, 90);

            var version = UIKit.Label(Root, "Version", "прототип · " + Application.version, 22, Theme.TextDim, TextAlignmentOptions.Right);
            // Anchored to the bottom-right corner; the -24 and 16 offsets keep it inside the
            // screen edge.
            UIKit.Anchor(version.rectTransform, new Vector2(1, 0), new Vector2(1, 0), -24, 16, 600, 36);
            Outline(version);

            // Туториал — первый запуск предлагает, но не навязывает.
            if (PlayerPrefs.GetInt(FightScreen.TutorialSeenKey, 0) == 0 && !AutoPilot.Requested) AskTutorial();
        }

        /// <summary>
        /// The tutorial session is set up before Go, so the fight screen is built after it.
        /// </summary>
        private static void StartTutorial()
        {
            GameSession.StartTutorial();
            Go<FightScreen>();
        }

        /// <summary>Предложение пройти обучение, пока оно ещё не пропущено.</summary>
        private void AskTutorial()
        {
            // A full-screen dimmed layer that holds the dialog; destroying it removes the whole
            // prompt.
            var ask = UIKit.Img(Root, "AskTutorial", Theme.Dim, null, true);
            UIKit.Stretch(ask.rectTransform, 0, 0, 0, 0);
            const float pad = 24;
            var box = UIKit.Center(UIKit.Sheet(ask.transform, "Box", true).rectTransform, 0, 20, 820, 420);
            UIKit.Place(UIKit.Label(box, "Title", "🎓 Первый раз здесь?", 52, Theme.Text, TextAlignmentOptions.Center, FontStyles.Bold).rectTransform, pad, pad + 10, 820 - pad * 2, 76);
            UIKit.Place(UIKit.Label(box, "Body", "Покажу на одной ссоре, как играть.\nЭто пара минут.", 32, Theme.TextMuted, TextAlignmentOptions.Center).rectTransform, pad, 120, 820 - pad * 2, 300 - pad * 2 - 96);
            const float gap = 24;
            // The two buttons share the inner width, (820-48-24)/2 = 374 each, at y = 420-24-96 =
            // 300, so they end at the box's bottom padding.
            float w = (820 - pad * 2 - gap) / 2, by = 420 - pad - 96;
            UIKit.Place(UIKit.Rt(UIKit.Btn(box, "Btn_SkipTutorial", "Пропустить", Theme.PanelDark, () =>
            {
                // Skip stores the flag and saves at once, so the prompt stays away on later
                // launches. Choosing the tutorial does not set the flag here.
                PlayerPrefs.SetInt(FightScreen.TutorialSeenKey, 1);
                PlayerPrefs.Save();
                Destroy(ask.gameObject);
            }, 34)), pad, by, w, 96);
            UIKit.Place(UIKit.Rt(UIKit.Btn(box, "Btn_StartTutorial", "Начать обучение", Theme.Accent, StartTutorial, 34)), pad + w + gap, by, w, 96);
        }

        private static void Quit() => Application.Quit();
    }
}
