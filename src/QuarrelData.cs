/*
 * A quarrel theme asset holding her scripted moves in a list. Each HerMove gives her line, the
 * hit, a new wanted suit and the big, reminder and timed flags for one turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LoversQuarrel
{
    /// Тема ссоры: её заранее расписанные ходы.
    [CreateAssetMenu(menuName = "Милые бранятся/Тема ссоры", fileName = "Quarrel")]
    public class QuarrelData : ScriptableObject
    {
        public string id;
        public string title;
        public QuarrelTier tier;
        public string emoji = "💢";

        /// <summary>
        /// The list is ordered: each entry is one of her turns in sequence.
        /// </summary>
        public List<HerMove> moves = new List<HerMove>();
    }

    /// Один её ход.
    [System.Serializable]
    public class HerMove
    {
        public string line;
        /// <summary>
        /// Min(0) keeps the hit non-negative; the tooltip's multiple-of-5 rule is not enforced
        /// here.
        /// </summary>
        [Min(0), Tooltip("На сколько падают Отношения (на 1-й день). Кратно 5")]
        public int hit = 10;
        [Tooltip("Чего она теперь хочет (масть). None — не меняется")]
        public Suit want;
        [Tooltip("Двойной удар. Игрок видит предупреждение 💨 за ход до него")]
        public bool big;
        [Min(0), Tooltip("«Припоминает»: столько плохих карт прилетает в руку")]
        public int badCards;
        [Tooltip("Вопрос ребром: на ответ даётся несколько секунд (⏰), не успел — играется случайная карта")]
        public bool timed;
    }
}
