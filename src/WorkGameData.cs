using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>
    /// Данные мини-игры подработки: название, длительность, правила и пороги звёзд.
    /// </summary>
    public abstract class WorkGameData : ScriptableObject
    {
        public string title = "Работа";
        /// <summary>
        /// Min only limits values entered in the inspector.
        /// </summary>
        [Min(5)] public float duration = 20f;
        [TextArea(2, 6)] public string rules;

        /// <summary>Сколько нужно заработать на 1, 2 и 3 звезды</summary>
        [Tooltip("Сколько нужно заработать на 1, 2 и 3 звезды")]
        public int[] stars = { 10, 20, 30 };

        public abstract WorkGame Create(RectTransform area, RunState run);

        public int Stars(int earned)
        {
            int s = 0;
            // Counts every threshold met, regardless of order. For {10,20,30}, earning 25 gives 2
            // stars.
            foreach (int th in stars) if (earned >= th) s++;
            return s;
        }
    }
}
