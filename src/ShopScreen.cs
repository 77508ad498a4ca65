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
        private static readonly Rect PocketBox = Rect.MinMaxRect(-190, -355, 520, -55);
        private PocketBar pocket;
        private TextMeshProUGUI pocketTitle;
        private RectTransform mine;

        /// <summary>
        /// hud and deckButton must already exist. The pocket bar and its title may be absent and
        /// are skipped.
        /// </summary>
        private void Refresh()
        {
            hud.Refresh();
            deckButton.Caption().text = $"{Names.Deck} {Run.deck.Count}";
            if (pocket != null) pocket.Refresh();
            // Shows fill against capacity, for example 2/3.
            if (pocketTitle != null) pocketTitle.text = $"👝 Карман · {Run.pocket.Count}/{Run.balance.pocketSize}";
        }
    }
}
