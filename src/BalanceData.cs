/*
 * Holds every tuning number of a run in one asset. RunState takes it from the database and reads
 * these fields to clamp relation, pick evening effects, quarrels and bosses, roll her traits and
 * hand out products.
 */
using UnityEngine;

namespace LoversQuarrel
{
	/// <summary>All the run's numbers in one editable place. Create via Assets > Create > Милые бранятся.</summary>
	[CreateAssetMenu(menuName = "Милые бранятся/Баланс", fileName = "Balance")]
	public class BalanceData : ScriptableObject
	{
		/// <summary>
		/// FinishWork checks starsForBuff first, so the buff wins where the two ranges overlap.
		/// With 3 and 0, a score of 3 or more stars gives a buff, 0 gives a penalty, and 1–2 give
		/// neither.
		/// </summary>
		[Tooltip("Столько звёзд и меньше — штраф на вечер")]
		public int starsForDebuff;

		[Header("Отношения (одна шкала на весь забег)")]
		public int startRelation = 100;
		/// <summary>
		/// ChangeRelation clamps every change to 0..maxRelation, and the run ends at 0.
		/// startRelation is assigned without that clamp.
		/// </summary>
		public int maxRelation = 100;
		[Tooltip("Пережили вечер — помирились перед сном")]
		public int eveningBonus = 10;

		[Header("Ссора")]
		[Tooltip("Сколько карт в руке. Рука не сбрасывается, после хода добирается")]
		public int handSize = 5;
		[Tooltip("Больше этого плохие карты в руку не лезут")]
		public int maxHand = 7;
		[Tooltip("Прибавка, когда ей нравится масть или метка карты")]
		public int likeBonus = 5;
		[Tooltip("Секунд на ответ на реплику с ⏰. Не успел — играется случайная карта")]
		public float turnSeconds = 6f;
		[Tooltip("Шанс, что 🎲 зайдёт, а 🤥 поверит")]
		[Range(0, 1)] public float riskChance = 0.5f;

		[Header("Вещи")]
		[Tooltip("Сколько вещей можно носить при себе")]
		public int pocketSize = 3;

		[Header("Кухня")]
		[Tooltip("Сколько продуктов Повар приносит со смены за каждую звезду (сверх набора на одно блюдо)")]
		public int productsPerStar = 1;

		[Header("Работа → вечер")]
		[Tooltip("Столько звёзд и больше — бонус на вечер")]
		public int starsForBuff = 3;
		[Tooltip("Бонус «утешение» выпадает, только когда Отношений не больше этого")]
		public int comfortBelow = 50;

		[Header("Дни")]
		[Tooltip("Длина забега: пережил столько ссор — победил. 0 — играть, пока она не уйдёт")]
		public int daysToWin = 5;
		[Tooltip("В этот день (и каждый кратный ему) приходит босс")]
		public int bossEveryDays = 5;
		[Tooltip("С какого дня появляются серьёзные ссоры")]
		public int eliteFromDay = 3;

		[Header("Досье")]
		[Tooltip("Сколько случайных вкусов у девушки в забеге")]
		public int traitsPerRun = 3;
		[Tooltip("Сколько из них известно сразу")]
		public int traitsKnownAtStart = 1;
	}
}
