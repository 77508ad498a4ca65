/*
 * Builds the card and pocket widgets of a run: a hand card that lifts and grows under the pointer,
 * a card thrown onto a pile with an eased landing, and the bar of pocket items. Each type has a
 * static factory that builds the UIKit hierarchy, attaches the behaviour and sets its state. After
 * that, per-frame Update moves the visuals toward a target. HandCard keeps a fixed invisible hit
 * rect and animates only its child "View", so the area that takes pointer events never moves.
 * PocketBar.Refresh rebuilds every slot from run.pocket, while RefreshUsable only updates
 * interactable flags on the buttons the last Refresh made.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>Интерактивная карта в руке: hover поднимает и увеличивает под курсором.</summary>
    public class HandCard : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public CardData Card { get; private set; }

        /// <summary>
        /// When null the card takes no clicks and also plays no hover sound.
        /// </summary>
        private Action<HandCard> onClick;
        private RectTransform view;
        /// <summary>
        /// Base scale for the view; hovering aims at 1.10 times this.
        /// </summary>
        private float scale;
        private bool hover;

        public static HandCard Create(Transform parent, CardData card, int index, float x, float y, float scale, CardRating rating, Action<HandCard> onClick, bool slideIn)
        {
            // A transparent image with raycasts on, sized to the scaled card, acts as the fixed
            // hit area for pointer events.
            var hit = UIKit.Img(parent, "Hand_" + index, Color.clear, raycast: true);
            UIKit.Center(hit.rectTransform, x, y, CardView.Width * scale, CardView.Height * scale);

            var behaviour = hit.gameObject.AddComponent<HandCard>();
            behaviour.Card = card;
            behaviour.onClick = onClick;
            behaviour.scale = scale;

            // The view is laid out at unscaled card size and shrunk by localScale so it fills the
            // hit rect. With slideIn it starts 420 units lower, and Update then eases it up to
            // zero.
            var view = UIKit.Center(UIKit.NewRect("View", hit.transform), 0, slideIn ? -420 : 0, CardView.Width, CardView.Height);
            view.localScale = Vector3.one * scale;
            behaviour.view = view;

            // The match frame is created before the card, so it draws behind it as a border.
            if (rating.matched)
                UIKit.Center(UIKit.Panel(view, "MatchFrame", Theme.Energy, false).rectTransform, 0, 0, 258, 356);
            UIKit.Center(CardView.Create(view, card, "Card", rating), 0, 0, CardView.Width, CardView.Height);

            // Blocked cards are drawn at half alpha. blocksRaycasts is off so the moving view
            // never takes pointer events; only the fixed hit rect does.
            var group = view.gameObject.AddComponent<CanvasGroup>();
            group.alpha = rating.blocked ? 0.5f : 1f;
            group.blocksRaycasts = false;
            return behaviour;
        }

        /// <summary>
        /// Moving the hovered card to the last sibling draws it above its neighbours.
        /// </summary>
        public void OnPointerEnter(PointerEventData e) { hover = true; transform.SetAsLastSibling(); if (onClick != null) Sfx.Play("deal", 0.35f, 1.4f, 0.10f, 0.03f); }
        public void OnPointerExit(PointerEventData e) { hover = false; }
        public void OnPointerClick(PointerEventData e) { onClick?.Invoke(this); }

        private void Update()
        {
            // Exponential approach using unscaled time, so it still runs while timeScale is zero.
            // At 60 fps k is about 0.23, so each frame closes about 23% of the remaining gap.
            // Above about 0.07 s per frame k exceeds 1 and Lerp clamps it, so the view snaps.
            float k = Time.unscaledDeltaTime * 14f;
            view.anchoredPosition = Vector2.Lerp(view.anchoredPosition, hover ? new Vector2(0, 36) : Vector2.zero, k);
            float target = hover ? scale * 1.10f : scale;
            // The x scale is read back as the current uniform scale.
            float cur = Mathf.Lerp(view.localScale.x, target, k);
            view.localScale = new Vector3(cur, cur, 1);
        }
    }

    /// <summary>Карта, брошенная на стопку: летит со смещением, поворотом и упругим приземлением.</summary>
    public class PileCard : MonoBehaviour
    {
        /// <summary>
        /// Length of the throw in seconds.
        /// </summary>
        private const float Duration = 0.30f;
        private RectTransform rt;
        private Vector2 from, to;
        private float angle, scale;
        private float t;

        /// <summary>
        /// Takes over an existing card rect. The end point is a random offset of up to ±60 by ±24
        /// units around the pile centre, and the final tilt is up to ±14 degrees.
        /// </summary>
        public static void Throw(RectTransform card, Vector2 from, float scale)
        {
            var pile = card.gameObject.AddComponent<PileCard>();
            pile.rt = card;
            pile.from = from;
            pile.to = new Vector2(UnityEngine.Random.Range(-60f, 60f), UnityEngine.Random.Range(-24f, 24f));
            pile.angle = UnityEngine.Random.Range(-14f, 14f);
            pile.scale = scale;
            // Centring anchors and pivot makes anchoredPosition relative to the parent centre, the
            // space that from and to are given in.
            card.anchorMin = card.anchorMax = card.pivot = new Vector2(0.5f, 0.5f);
            // The start pose is applied at once, so the first drawn frame is already at from.
            pile.Apply(0);
        }

        private void Update()
        {
            // Once t reaches 1 the card stays in its final pose, and the component does nothing
            // more.
            if (t >= 1f) return;
            // Scaled deltaTime is used, so unlike HandCard the throw pauses when timeScale is
            // zero.
            t = Mathf.Min(1f, t + Time.deltaTime / Duration);
            Apply(t);
        }

        private void Apply(float k)
        {
            float e = 1f - (1f - k) * (1f - k); // ease-out
            rt.anchoredPosition = Vector2.Lerp(from, to, e);
            // Rotation unwinds from four times the final angle: an angle of 10 goes from 40° to
            // 10°.
            rt.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(angle * 4, angle, e));
            // Scale grows from 0.55 to 1 times the base, times a sine bump that is 1 at both ends
            // and 1.12 at the midpoint. At k=0.5, e=0.75 gives 0.8875×1.12 ≈ 0.99, and at k=1 the
            // scale is exactly the base.
            float s = scale * Mathf.Lerp(0.55f, 1f, e) * (1f + 0.12f * Mathf.Sin(k * Mathf.PI)); // с упругим "хлопком"
            rt.localScale = new Vector3(s, s, 1);
        }
    }

    /// <summary>Карман с предметами текущего забега.</summary>
    public class PocketBar : MonoBehaviour
    {
        private const float Gap = 12f;
        private RunState run;
        private float slot;
        /// <summary>
        /// Holds only buttons for non-null items, in pocket order, and RefreshUsable relies on that
        /// order.
        /// </summary>
        private System.Collections.Generic.List<Button> buttons = new System.Collections.Generic.List<Button>();
        private Action<PocketItemData> onUse;
        private Func<PocketItemData, bool> canUse;
        public float Slot => slot;

        /// <summary>
        /// For example, 3 slots of 100 give 300 + 2×12 = 324.
        /// </summary>
        public static float WidthFor(int slots, float slot) => slots * slot + (slots - 1) * Gap;

        /// <summary>Со onUse карман интерактивный: тап по предмету применяет его, canUse гасит недоступное.</summary>
        public static PocketBar Create(Transform parent, RunState run, float slot,
            Action<PocketItemData> onUse = null, Func<PocketItemData, bool> canUse = null)
        {
            var rt = UIKit.NewRect("Pocket", parent);
            // Width follows pocketSize rather than the item count, so empty slots keep their
            // places.
            rt.sizeDelta = new Vector2(WidthFor(run.balance.pocketSize, slot), slot);
            var bar = rt.gameObject.AddComponent<PocketBar>();
            bar.run = run;
            bar.slot = slot;
            bar.onUse = onUse;
            bar.canUse = canUse;
            bar.Refresh();
            return bar;
        }

        public void Refresh()
        {
            // Destroy takes effect at the end of the frame, so the old tiles stay in the hierarchy
            // until then.
            foreach (Transform c in transform) Destroy(c.gameObject);
            buttons.Clear();
            int n = run.balance.pocketSize;
            // Centre of the first slot. With 3 slots of 100, x0 = -162 + 50 = -112, so the slots
            // sit at -112, 0 and 112.
            float x0 = -WidthFor(n, slot) / 2f + slot / 2f;
            for (int i = 0; i < n; i++)
            {
                float x = x0 + i * (slot + Gap);
                // A pocket shorter than pocketSize, or a null entry, gives an empty stub. Entries
                // beyond pocketSize are not shown.
                var item = i < run.pocket.Count ? run.pocket[i] : null;
                if (item == null)
                {
                    var stub = UIKit.Panel(transform, "Empty_" + i, new Color(1, 0.96f, 0.93f, 0.18f), raycast: false);
                    UIKit.Center(stub.rectTransform, x, 0, slot, slot);
                    UIKit.Stretch(UIKit.Label(stub.transform, "Text", "пусто", slot * 0.15f, new Color(1, 1, 1, 0.6f), TextAlignmentOptions.Center, FontStyles.Normal).rectTransform, 0, 0, 0, 0);
                    continue;
                }
                // item is declared inside the loop, so each click lambda captures its own item.
                // Without onUse the tile has no action.
                var btn = UIKit.ClickArea(transform, "Item_" + i, Theme.Panel, onUse != null ? (Action)(() => onUse(item)) : null);
                UIKit.Center(btn.Rt(), x, 0, slot, slot);
                Fill(btn.transform, item, slot);
                // In display-only mode the button has no visual transition and gets no tooltip.
                if (onUse == null) btn.transition = Selectable.Transition.None;
                else TooltipTrigger.Attach(btn.targetGraphic, () => $"<b>{item.title}</b>\n{item.Effect()}\nНажми, чтобы применить. Ход не тратит");
                buttons.Add(btn);
            }
            // canUse is applied to the freshly built buttons.
            RefreshUsable();
        }

        /// <summary>Ячейка кармана как в забеге: иконка, название, эффект.</summary>
        public static void Fill(Transform tile, PocketItemData item, float size)
        {
            // At 150 units and above the tile gets a title row; smaller tiles show only the icon
            // and the effect. All positions are fractions of size.
            bool wide = size >= 150f;
            UIKit.Place(UIKit.Label(tile, "Icon", item.emoji, size * 0.34f, Color.white, TextAlignmentOptions.Center, FontStyles.Normal).rectTransform, 0, size * 0.03f, size, size * (wide ? 0.42f : 0.44f));
            // Worked example for size 200: y starts at 92, the title row moves it to 134, and the
            // effect label gets a 24 pt font and a height of 200-134-4 = 62. For size 100: y is 47
            // and the font is 18.
            float y = size * (wide ? 0.46f : 0.47f);
            if (wide)
            {
                var title = UIKit.Label(tile, "Title", item.title, size * 0.115f, Theme.Text, TextAlignmentOptions.Center, FontStyles.Bold);
                UIKit.Place(title.rectTransform, 8, y, size - 16, size * 0.20f);
                // Autosizing may shrink the title down to 12 pt but never makes it larger than the
                // base size.
                title.enableAutoSizing = true; title.fontSizeMin = 12; title.fontSizeMax = size * 0.115f;
                y += size * 0.21f;
            }
            float eff = size * (wide ? 0.120f : 0.18f);
            var effect = UIKit.Label(tile, "Effect", item.Effect(), eff, Theme.Hex("23794A"), TextAlignmentOptions.Center, FontStyles.Bold);
            UIKit.Place(effect.rectTransform, 4, y, size - 8, size - y - 4);
            effect.enableAutoSizing = true; effect.fontSizeMin = 14; effect.fontSizeMax = eff;
        }

        /// <summary>Перепроверяет доступность предметов без пересборки ячеек.</summary>
        public void RefreshUsable()
        {
            // A non-interactive pocket has nothing to enable or disable.
            if (onUse == null) return;
            // Null entries have no button, so b walks the buttons as Refresh made them.
            for (int i = 0, b = 0; b < buttons.Count && i < run.pocket.Count; i++)
                if (run.pocket[i] != null) buttons[b++].interactable = canUse == null || canUse(run.pocket[i]);
        }
    }
}
