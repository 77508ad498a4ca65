using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>One thing from the kitchen that a dish needs.</summary>
    [System.Serializable]
    public class Ingredient
    {
        public ItemData item;
        /// <summary>
        /// At least one unit per ingredient in the inspector.
        /// </summary>
        [Min(1)] public int count = 1;
    }

    /// <summary>How a dish is cooked.</summary>
    [System.Serializable]
    public class Recipe
    {
        public CardData dish;
        public List<Ingredient> ingredients = new List<Ingredient>();
    }

    /// <summary>Normal shop plus recipes.</summary>
    [CreateAssetMenu(menuName = "Милые бранятся/Магазин/Повар (с кухней)", fileName = "Shop_ChefKitchen")]
    public class ChefShopData : StandardShopData
    {
        /// <summary>
        /// With an empty list the work screen skips the kitchen and goes straight to the shop.
        /// </summary>
        public List<Recipe> recipes = new List<Recipe>();
    }
}
