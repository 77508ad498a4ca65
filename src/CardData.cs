/*
 * Carries a card's numbers: the relation change with its fail value for risky actions, the one-use
 * and temporary flags, and its shop rarity and price.
 */
using UnityEngine;

namespace LoversQuarrel
{
	/// <summary>
	/// What a card is: a suit, tags her dossier reacts to, and at most one special action.
	/// </summary>
	[CreateAssetMenu(menuName = "Милые бранятся/Карта", fileName = "Card")]
	public class CardData : ScriptableObject
	{
		public string id;
		public string title;
		[Tooltip("Если задан — рисуется вместо эмодзи")]
		public Sprite art;

		[Header("Масть и метки")]
		[Tooltip("None — особая или плохая карта")]
		public Suit suit;
		[Tooltip("Второй значок: на него реагирует её досье")]
		public CardTag tags;

		[Header("Эффект")]
		[Tooltip("Плохой поступок: всегда в минус, масть и досье не влияют")]
		public bool bad;
		[Tooltip("Особое действие (символ в углу карты)")]
		public CardAction action;
		[Tooltip("Для 🎲 и 🤥: что будет при неудаче")]
		public int failValue;
		/// <summary>
		/// RunState.SingleUseCopy instantiates a copy with this flag set, so the shared asset is
		/// left unchanged.
		/// </summary>
		[Tooltip("Одноразовая: после розыгрыша исчезает из колоды (подарки, блюда)")]
		public bool singleUse;
		[Tooltip("Не из колоды: появляется в ссоре («припомнила») и пропадает после неё")]
		public bool temporary;

		[Header("Магазин")]
		public CardRarity rarity;

		[Header("Вид")]
		[Tooltip("Плейсхолдер, пока нет арта")]
		public string emoji = "🃏";
		[Tooltip("На сколько меняет Отношения (для 🎲 и 🤥 — при удаче). Кратно 5")]
		public int value = 10;
		[Min(0)] public int price = 20;
	}
}
