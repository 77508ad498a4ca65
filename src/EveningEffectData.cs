/*
 * Describes one evening bonus or penalty handed out after work, and renders its effect as a single
 * line of UI text.
 */
using UnityEngine;

namespace LoversQuarrel
{
	[CreateAssetMenu(menuName = "Милые бранятся/Эффект на вечер", fileName = "Evening")]
	public class EveningEffectData : ScriptableObject
	{
		[Tooltip("Пара слов с юмором: «Стащил вкусняшку с кухни»")]
		public string title;

		public EveningKind kind;
		/// <summary>
		/// Every kind except BonusCard and BadCard uses amount in its text. For kinds that fall
		/// through to the last case, the rethink count shown is 1 + amount, so 1 reads ×2.
		/// </summary>
		public int amount;
		/// <summary>
		/// Effect returns an empty string for BonusCard when no card is set.
		/// </summary>
		[Tooltip("Для BonusCard / BadCard: карта, которая окажется в руке (должна быть временной)")]
		public CardData card;
		public string emoji = "⭐";

		/// <summary>The effect in one short line, for the summary and the ongoing-effects panel.</summary>
		public string Effect() => kind switch
		{
			EveningKind.WeakFirst   => $"её первая реплика −{amount}",
			EveningKind.StrongFirst => $"её первая реплика +{amount}",
			EveningKind.BonusCard   => card != null ? "карта на вечер: «" + card.title + "»" : "",
			EveningKind.BadCard     => "+1" + Names.BadCard + " в руке",
			EveningKind.Comfort     => $"{Names.Relation}{Names.Signed(amount)}",
			EveningKind.Relation    => $"{Names.Relation}{Names.Signed(amount)}",
			EveningKind.HandSize    => "рука " + Names.Signed(amount),
			_                       => $"{Names.Rethink} ×{1 + amount}"
		};
	}
}
