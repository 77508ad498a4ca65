using System;
using UnityEngine;

namespace LoversQuarrel
{
    /// <summary>
    /// Behaviour behind one shop instance. Lives on a child of the shop screen's area.
    /// </summary>
    public abstract class ShopView : MonoBehaviour
    {
        public ShopData Data { get; private set; }
        public RunState Run { get; private set; }
        public RectTransform Area { get; private set; }

        /// <summary>Anything about the run changed (money, deck, pocket...).</summary>
        public event Action Changed;

        public static T Spawn<T>(ShopData data, RectTransform parent, RunState run) where T : ShopView
        {
            // The view gets a child that fills the parent and is named after the view type.
            var area = UIKit.Stretch(UIKit.NewRect(typeof(T).Name, parent), 0f, 0f, 0f, 0f);
            var view = area.gameObject.AddComponent<T>();
            view.Data = data;
            view.Run = run;
            view.Area = area;
            // Data, Run and Area are set before Build, so Build can rely on them.
            view.Build();
            return view;
        }

        protected abstract void Build();
        /// <summary>Call from buy handlers after changing run state.</summary>
        protected void NotifyChanged()
        {
            // The view's own refresh runs before outside listeners hear about the change.
            OnChanged();
            Changed?.Invoke();
        }

        protected virtual void OnChanged() { }
    }
}
