using System.Collections.Generic;

namespace LoversQuarrel
{
    /// <summary>Её ход.</summary>
    public class HerTurn
    {
        public string line;        // фраза девушки
        public int hit;            // на сколько падают Отношения
        public bool skipped;       // ход пропущен
        public bool big;           // двойной удар
        public bool wantChanged;
        public bool timed;         // ⏰: на ответ даётся всего ничего
        public bool softened;      // удар ослаблен
        /// <summary>
        /// Acting treats any value above 0 as "bad cards arrived".
        /// </summary>
        public int badCards;       // сколько плохих карт прилетело в руку
    }

    /// <summary>Что произошло, когда я сыграл карту.</summary>
    public class PlayResult
    {
        /// <summary>
        /// Acting reads this without a null check, so it must be set before the result reaches it.
        /// </summary>
        public CardData card;
        public CardRating rating;
        /// <summary>
        /// Acting compares this against 0 and 20 to pick her face.
        /// </summary>
        public int value;
        public bool rolled;        // был бросок
        /// <summary>
        /// Acting.MyPlay reads this only for Bluff and Risk cards.
        /// </summary>
        public bool success;
        public bool skipQueued;    // её ход отложен
        public bool wantChanged;
        public bool doubled;       // карманный ×2
        public int cleansed;       // сколько плохих карт убрано
        public string reaction;    // реплика девушки на мою карту (null — промолчала)
        /// <summary>Вкусы из досье, открытые этой картой.</summary>
        public readonly List<TraitData> revealed = new List<TraitData>();
    }

    /// <summary>Что произошло, когда я применил вещь из кармана.</summary>
    public class ItemResult
    {
        public PocketItemData item;
        public int value;
        public int drawn;
        public int cleansed;
        public bool wantChanged;
        public TraitData revealed;
    }
}
