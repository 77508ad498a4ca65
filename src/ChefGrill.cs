/*
 * Inspector-edited settings asset for a grill work minigame: weighted foods with their pay, pan
 * count, burn penalty, leftover chance, and start-to-end ranges for cooking time and green-zone
 * width. Create passes this asset, the play area and the run state to WorkGame.Spawn to build a
 * ChefGrillGame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LoversQuarrel
{
    [System.Serializable]
    public class GrillFood
    {
        public ItemData item;
        /// <summary>
        /// Min and Range only clamp values edited in the inspector.
        /// </summary>
        [Min(0)] public int pay = 2;
        [Min(0.01f)] public float weight = 1f;
    }

    [CreateAssetMenu(menuName = "Милые бранятся/Работа/Повар: плита", fileName = "Work_ChefGrill")]
    public class ChefGrillData : WorkGameData
    {
        public List<GrillFood> foods = new List<GrillFood>();

        [Range(1, 5)] public int pans = 4;
        public int burnPenalty = 4;
        [Range(0f, 1f)] public float leftoverChance = 0.25f;

        [Header("Темп (от начала к концу смены)")]
        [UnityEngine.Tooltip("Сколько секунд еда жарится до сгорания")]
        public float cookTimeStart = 3f, cookTimeEnd = 1.6f;
        [UnityEngine.Tooltip("Ширина зелёной зоны (доля полоски)")]
        public float greenWidthStart = .22f, greenWidthEnd = .14f;

        public override WorkGame Create(RectTransform area, RunState run)
            => WorkGame.Spawn<ChefGrillGame>(this, area, run);
    }
}
