/*
 * Introduces the chosen girl before the first shift. It shows her full-height figure on the left
 * with a calm pose and a speech bubble, a dossier sheet on the right filled by DossierView, and a
 * button on to the work screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    public class MeetScreen : GameScreen
    {
        public override void Build()
        {
            Backdrop("bg_apartment_evening", 0.35f);
            Header("Знакомься: " + Run.girlName, 450, 60);

            var her = CharacterView.Create(Root, "Her", Run.girl.artKey, Run.girl.emoji, 860);
            UIKit.Anchor(UIKit.Rt(her), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0), -500, -540, UIKit.Rt(her).sizeDelta.x, 860);
            her.Set("calm", "calm");

            BubbleView.Create(Root, "Bubble", new Vector2(-150, 300), new Vector2(420, 140), false)
                .Say("Запоминай, что я люблю. Повторять не буду.");

            // Досье.
            var dossier = UIKit.Sheet(Root, "Dossier", false).rectTransform;
            float colW = 780;
            UIKit.Anchor(dossier, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 1), UIKit.RightX(colW) - 20, 380, colW, 600);
            // BuildHer returns the height its content used; the legend sits there after trimming
            // 24 and adding 14. The sheet then grows to hold the 60-unit legend plus a 24 bottom
            // margin, so content of 500 puts the legend at 490 and makes the sheet 574 tall.
            float h = DossierView.BuildHer(dossier, Run, colW, true) - 24 + 14;
            UIKit.Place(UIKit.Label(dossier, "Legend", "Карта, которая ей нравится, — <color=#2E8B57><b>сильнее на 5</b></color>.\nКарта, которую она не выносит, — <color=#C0392B><b>не сработает</b></color>.", 22, Theme.TextMuted, TextAlignmentOptions.Left).rectTransform,
                24, h, colW - 24 * 2, 60);
            dossier.sizeDelta = new Vector2(colW, h + 60 + 24);

            UIKit.Center(UIKit.Rt(UIKit.Btn(Root, "Btn_ToWork", "💼 На работу →", Theme.Accent, () => Go<WorkScreen>(), 38)), UIKit.RightX(460), UIKit.BottomY(96), 460, 96);
        }
    }
}
