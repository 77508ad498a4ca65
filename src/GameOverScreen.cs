/*
 * Shows how a run ended, with a win or a loss layout chosen by Run.won over the same dimmed
 * evening backdrop. Both layouts end with three buttons: replay with the same hero and girl,
 * choose another hero, or return to the main menu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    public class GameOverScreen : GameScreen
    {
        public override void Build()
        {
            // The win text counts daysToWin from the balance. The loss text shows DaysSurvived
            // against that target, so a run lost after 3 of 7 days reads 3 of 7.
            if (Run.won)
            {
                Backdrop("bg_apartment_evening", 0.6f);
                Header("Вы вместе 💞", 290, 110, Theme.Good);
                Sub($"{Run.girlName} осталась. {Names.Days(Run.balance.daysToWin)} ссор — и вы всё ещё пара.", 150, 44, Theme.TextLight);
                Sub($"{Names.Relation} {Run.relation}", 60, 60, Theme.Energy);
            }
            else
            {
                Backdrop("bg_apartment_evening", 0.6f);
                Header($"{Run.girlName} ушла 💔", 280, 110, Theme.Accent);
                Sub($"Ты продержался <b>{Names.Days(Run.DaysSurvived)}</b> из {Run.balance.daysToWin}", 120, 60, Theme.TextLight);
            }

            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_Again", "Ещё раз", Theme.Accent, Again, 40)), 0, -120, 440, 110);
            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_OtherHero", "Другой герой", Theme.PanelDark, () => Go<CharacterSelectScreen>())), -250, -260, 400, 86);
            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_Menu", "В меню", Theme.PanelDark, () => Go<MainMenuScreen>())), 250, -260, 400, 86);
        }

        /// <summary>
        /// StartRun is called first, reusing the ending run's character and girl, and only then
        /// does Go switch to the work screen.
        /// </summary>
        private static void Again()
        {
            GameSession.StartRun(Run.character, Run.girl);
            Go<WorkScreen>();
        }
    }
}
