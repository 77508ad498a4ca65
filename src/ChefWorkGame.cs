using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Настройки работы «Повар: нарезка»: продукты, рука на доске, лишнее в холодильник и темп.
    /// </summary>
    [CreateAssetMenu(menuName = "Милые бранятся/Работа/Повар: нарезка", fileName = "Work_ChefCutting")]
    public class ChefWorkData : WorkGameData
    {
        public override WorkGame Create(RectTransform area, RunState run) => Spawn<ChefWorkGame>(this, area, run);

        public List<Product> products = new List<Product>();
        [Header("Рука на доске")]
        public string handEmoji = "✋";
        public int handPenalty = 10;
        /// <summary>
        /// Probability from 0 to 1, clamped by the Range slider in the Inspector.
        /// </summary>
        [Range(0f, 1f)] public float handChance = 0.12f;
        [Header("Лишние продукты → холодильник")]
        [Range(0f, 1f)] public float leftoverChance = 0.25f;
        [Header("Темп (от начала к концу смены)")]
        public float spawnIntervalStart = 1.1f, spawnIntervalEnd = 0.55f;
        public float speedStart = 260f, speedEnd = 420f;
    }

    [System.Serializable]
    public class Product
    {
        public ItemData item;
        [Tooltip("Сначала почистить (один удар), потом резать")] public bool needsCleaning;
        /// <summary>
        /// Min clamps these in the Inspector. At least one cut; weight stays above zero.
        /// </summary>
        [Min(1)] public int cuts = 1;
        [Min(0)] public int pay = 1;
        [Min(0.01f)] public float weight = 1f;
    }
}
