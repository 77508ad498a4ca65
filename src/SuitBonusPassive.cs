/*
 * Passive asset adding a flat bonus, 5 by default, to good positive-value cards of one chosen
 * suit, Food by default.
 */
using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>Бонус к картам одной масти.</summary>
    [CreateAssetMenu(menuName = "Милые бранятся/Пассивка/Бонус к масти", fileName = "Passive_SuitBonus")]
    public class SuitBonusPassive : PassiveData
    {
        public Suit suit = Suit.Food;
        public int bonus = 5;

        public override int Bonus(CardData card) => !card.bad && card.value > 0 && card.suit == suit ? bonus : 0;
    }
}
