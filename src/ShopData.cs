using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Settings of one shop kind. A new kind is a new ScriptableObject subclass that creates its own view.
    /// </summary>
    public abstract class ShopData : ScriptableObject
    {
        public string title = "Магазин";
        [TextArea(2, 5)] public string description;
        /// <summary>
        /// Builds this shop's view inside area; each subclass picks its own view type.
        /// </summary>
        public abstract ShopView Create(RectTransform area, RunState run);
    }
}
