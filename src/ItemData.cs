/*
 * Declares two assets. ItemData is a plain named item with an icon and emoji. PocketItemData is a
 * buyable pocket item whose kind and amount decide its effect, and Effect() gives its short label.
 */
using UnityEngine;

namespace LoversQuarrel
{
    [CreateAssetMenu(menuName = "Милые бранятся/Предмет", fileName = "Item")]
    public class ItemData : ScriptableObject
    {
        public string id;
        public string title;
        public Sprite icon;
        public string emoji = "📦";
    }

    [CreateAssetMenu(menuName = "Милые бранятся/Вещь в кармане", fileName = "Pocket")]
    public class PocketItemData : ScriptableObject
    {
        public string id;
        public string title;
        public PocketKind kind;
        [Tooltip("Сила эффекта: сколько Отношений, сколько карт. Не у всех видов нужна")]
        public int amount;

        public string emoji = "🎒";
        /// <summary>
        /// Default price is 20; Min(0) stops a negative price in the Inspector.
        /// </summary>
        [Min(0)] public int price = 20;

        /// <summary>
        /// Amount shows in the label only for Relation and Draw; other kinds ignore it, and any
        /// unlisted kind gives an empty label.
        /// </summary>
        public string Effect() => kind switch
        {
            PocketKind.Relation => Names.Signed(amount) + " " + Names.Relation,
            PocketKind.Shield => "её удар ½",
            PocketKind.Draw => $"+{amount} карты",
            PocketKind.Cleanse => "убрать плохие карты",
            PocketKind.DoubleCard => "твоя карта ×2",
            PocketKind.Reveal => "открыть " + Names.Unknown,
            PocketKind.ChangeWant => "сменить её желание",
            _ => ""
        };
    }
}
