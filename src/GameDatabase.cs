/*
 * Holds the game's content in one asset: balance, characters, girls, traits, reminder cards,
 * events, evening effects and a fixed tutorial setup. Code reaches it through the static Instance,
 * which loads it lazily.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LoversQuarrel
{
    [CreateAssetMenu(menuName = "Милые бранятся/База игры", fileName = "GameDatabase")]
    public class GameDatabase : ScriptableObject
    {
        static GameDatabase instance;
        /// <summary>
        /// The first read loads the asset named "GameDatabase" from a Resources folder and caches
        /// it. Unity's object truth test treats a destroyed asset as missing, so it reloads. If
        /// nothing is found, Instance is null and the load is retried on the next read, which is
        /// why TraitData.Summary checks it.
        /// </summary>
        public static GameDatabase Instance
            => instance ? instance : instance = Resources.Load<GameDatabase>("GameDatabase");

        public BalanceData balance;
        public List<CharacterData> characters = new List<CharacterData>();
        public List<GirlData> girls = new List<GirlData>();

        [Header("Случайные вкусы девушек (на забег)")]
        public List<TraitData> traits = new List<TraitData>();
        [Header("Ссора")]
        [Tooltip("Плохие карты, которые она «припоминает» (временные)")]
        public List<CardData> reminderCards = new List<CardData>();
        [Tooltip("«Случаи»: один случайный за ссору")]
        public List<EventData> events = new List<EventData>();

        [Header("Работа → вечер")]
        [Tooltip("Бонусы на вечер за 3 звезды на работе")]
        public List<EveningEffectData> buffs = new List<EveningEffectData>();
        [Tooltip("Штрафы на вечер за проваленную смену")]
        public List<EveningEffectData> debuffs = new List<EveningEffectData>();

        [Header("Обучение: одна заранее разложенная ссора")]
        public GirlData tutorialGirl;
        public QuarrelData tutorialQuarrel;
        [Tooltip("Колода по порядку: первые карты приходят в руку первыми")]
        public List<CardData> tutorialDeck = new List<CardData>();
        public List<PocketItemData> tutorialPocket = new List<PocketItemData>();
        /// <summary>
        /// The starting Отношения value used for the tutorial quarrel only.
        /// </summary>
        public int tutorialRelation = 50;
        [Tooltip("Её вкусы в обучении — все известны сразу")]
        public List<TraitData> tutorialTraits = new List<TraitData>();
    }
}
