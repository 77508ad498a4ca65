/*
 * A designer-made random quarrel event: its kind, an amount and an emoji. Effect() turns them into
 * a short label.
 */
using UnityEngine;

namespace LoversQuarrel
{
    [CreateAssetMenu(menuName = "Милые бранятся/Случай", fileName = "Event")]
    public class EventData : ScriptableObject
    {
        public string title;
        public EventKind kind;
        [Tooltip("Для Relation — на сколько (можно минус), для BadCards — сколько карт")]
        public int amount;

        public string emoji = "⚡";

        /// <summary>
        /// The amount appears only for Relation and BadCards; any other kind, including unlisted
        /// ones, falls to the default arm and is labelled as a doubled big hit.
        /// </summary>
        public string Effect() => kind switch
        {
            EventKind.Relation => Names.Relation + Names.Signed(amount),
            EventKind.SkipHer => Names.Icon(CardAction.Skip),
            EventKind.NewHand => Names.Rethink,
            EventKind.ChangeWant => Names.Icon(CardAction.Wild),
            EventKind.BadCards => $"+{amount}{Names.BadCard}",
            _ => Names.Big + "×2",
        };
    }
}
