/*
 * Base asset for a hero's passive; its card bonus is zero unless overridden.
 */
using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>Особенность героя.</summary>
    public abstract class PassiveData : ScriptableObject
    {
        [TooltipAttribute("Пара слов и значок: «Еда +5 🍲»")] public string description;

        public virtual int Bonus(CardData card) => 0;
    }
}
