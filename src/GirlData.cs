/*
 * Defines one girl as an asset, which also sets the difficulty. It holds her identity and art, her
 * hit tuning, the dossier traits known from the start, her leave lines, and the quarrel themes and
 * weekly bosses to draw from.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LoversQuarrel
{
    /// Характер девушки — один ScriptableObject.
    [CreateAssetMenu(menuName = "Милые бранятся/Девушка (сложность)", fileName = "Girl")]
    public class GirlData : ScriptableObject
    {
        public string id;
        [Tooltip("Типаж: «Городская»")]
        public string displayName;
        [Tooltip("Одна короткая фраза")]
        public string description;

        public Sprite portrait;
        /// <summary>
        /// Only a name prefix is stored; the full sprite names are built by adding pose and face
        /// parts, as the tooltip example shows.
        /// </summary>
        [Tooltip("Начало имён файлов со слоями персонажа: girl_city → girl_city_pose_calm, girl_city_face_angry")]
        public string artKey;

        [Header("Сложность")]
        [Tooltip("Прибавка к каждому её удару с первого дня")]
        [Min(0)] public int hitBonus;
        [Tooltip("Имя выбирается случайно каждый забег")]
        public List<string> names = new List<string>();
        public string difficultyName = "Средняя";

        [Header("Вид")]
        public string emoji = "🙂";
        public Color color = Color.gray;
        [Tooltip("Каждые столько дней её удары сильнее на 5")]
        [Min(1)] public int daysPerStep = 4;

        [Header("Досье")]
        [Tooltip("Постоянные вкусы: известны с самого начала")]
        public List<TraitData> traits = new List<TraitData>();

        [Header("Реплики")]
        [Tooltip("Что она говорит, уходя")]
        public List<string> leaveLines = new List<string>();

        [Header("Темы ссор")]
        public List<QuarrelData> quarrels = new List<QuarrelData>();
        /// <summary>
        /// Kept separate from quarrels so that weekly boss days draw only from this list.
        /// </summary>
        [Tooltip("Боссы недели (каждый 7-й день)")]
        public List<QuarrelData> bosses = new List<QuarrelData>();
    }
}
