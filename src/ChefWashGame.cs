/*
 * Defines dish entries, the settings asset and a dish-scrubbing game. Each slot waits, then Fill
 * picks a weighted-random dish and gives it an amount of dirt that grows over the shift. While the
 * left button is held, Tick converts mouse movement into scrub distance normalized to a
 * 1080-pixel-tall screen and applies it to the first occupied slot under the pointer. Scrub pays
 * and empties a slot once its dirt reaches zero. Show maps the dirt remaining to grime opacity and
 * the bar.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// «Повар: помыть посуду» — вариант готовки: грязные тарелки стоят в раковине,
    /// их нужно оттереть (зажать ЛКМ и водить мышью по тарелке).
    /// К концу смены посуда грязнее. Чистая уходит, на её место приходит новая.
    ///
    /// У каждой тарелки своя зарплата; чтобы перебрать разную посуду равномерно, вес
    /// (<see cref="DirtyDish.weight"/>) задаётся числом — например «вторая в два раза реже».
    /// Прогресс не теряется, если мышь на секунду ушла с тарелки.
    /// </summary>
    [System.Serializable]
    public class DirtyDish
    {
        public string emoji = "🍽️";
        [Tooltip("Сколько нужно «натереть» мышью (в пикселях экрана 1080p)")]
        [Min(50)] public float dirt = 900f;
        [Min(0)] public int pay = 2;
        /// <summary>
        /// Relative weight in Fill's roll: 2 against 1 is picked twice as often.
        /// </summary>
        [Min(0.01f)] public float weight = 1f;
    }

    [CreateAssetMenu(menuName = "Милые бранятся/Работа/Повар: мойка", fileName = "Work_ChefWash")]
    public class ChefWashData : WorkGameData
    {
        public override WorkGame Create(RectTransform area, RunState run) => WorkGame.Spawn<ChefWashGame>(this, area, run);

        public List<DirtyDish> dishes = new List<DirtyDish>();
        [Range(1, 4)] public int slots = 3;
        /// <summary>
        /// Dirt multiplier at the end of the shift: 1.3 turns 900 at the start into 1170 at the
        /// end.
        /// </summary>
        [Tooltip("К концу смены посуда грязнее во столько раз")] public float dirtGrowth = 1.3f;
    }

    public class ChefWashGame : WorkGame
    {
        /// <summary>
        /// A null dish means the slot is empty and wait counts down to Fill; left and total are
        /// dirt amounts, with total kept for ratios.
        /// </summary>
        private class Slot
        {
            public RectTransform root;
            public Image grime;
            public TextMeshProUGUI icon;
            public ProgressBar bar;
            public DirtyDish dish;
            public float left, total, wait;
        }

        private readonly List<Slot> slots = new List<Slot>();
        private int washed;

        private ChefWashData D => (ChefWashData)Data;
        public override string Summary => $"✨×{washed}";

        protected override void Build()
        {
            UIKit.Stretch(UIKit.Panel(Area, "Sink", Theme.Hex("5C7C99")).rectTransform, 0f, 40f, 0f, 0f);
            for (int i = 0; i < D.slots; i++)
                slots.Add(BuildSlot(i, (i - (D.slots - 1) / 2f) * 500f));
        }

        private Slot BuildSlot(int index, float x)
        {
            // First dishes are staggered at 0.15, 0.4 and 0.65 s.
            var slot = new Slot { wait = 0.15f + index * 0.25f };
            slot.root = UIKit.Center(UIKit.NewRect($"Dish_{index}", Area), x, 10f, 400f, 460f);
            var plate = UIKit.Center(UIKit.Circle(slot.root, "Plate", Color.white).rectTransform, 0f, 40f, 360f, 360f);
            slot.icon = UIKit.Label(plate, "Icon", "", 200);
            UIKit.Stretch(slot.icon.rectTransform);
            slot.grime = UIKit.Circle(plate, "Grime", Theme.Hex("6B4226"));
            UIKit.Stretch(slot.grime.rectTransform);
            slot.bar = ProgressBar.Create(slot.root, "Left", Theme.Hex("6B4226"), Theme.Background, 1f);
            UIKit.Center(UIKit.Rt(slot.bar), 0f, -190f, 320f, 30f);
            Show(slot);
            return slot;
        }

        private void Show(Slot s)
        {
            bool here = s.dish != null;
            s.root.gameObject.SetActive(here);
            if (!here) return;
            s.icon.text = s.dish.emoji;
            // грязнее — тем плотнее налёт
            float dirtLeft = Mathf.Clamp01(s.left / s.total);
            var c = s.grime.color;
            c.a = 0.85f * dirtLeft;
            s.grime.color = c;
            s.bar.Set(s.left, s.total);
        }

        protected override void Tick(float dt)
        {
            // Empty slots refill independently of input, before the mouse is checked.
            foreach (var s in slots.Where(s => s.dish == null))
            {
                s.wait -= dt;
                if (s.wait <= 0f) Fill(s);
            }

            var mouse = UnityEngine.InputSystem.Mouse.current;
            if (mouse == null || !mouse.leftButton.isPressed) return;
            var pos = mouse.position.ReadValue();
            // Scales the frame's mouse movement to 1080 rows: on a 2160-pixel screen a 200-pixel
            // drag counts as 100. Max(1, …) keeps the divisor above zero.
            float move = mouse.delta.ReadValue().magnitude * (1080f / Mathf.Max(1, Screen.height));
            // Only the first occupied slot under the pointer is scrubbed each frame.
            var slot = slots.FirstOrDefault(s => s.dish != null && RectTransformUtility.RectangleContainsScreenPoint(s.root, pos));
            // Holding the button without moving does not scrub.
            if (slot != null && move > 0f) Scrub(slot, move);
        }

        protected override void OnEnd()
        {
            foreach (var s in slots) { s.dish = null; Show(s); }
        }

        private void Fill(Slot s)
        {
            var pool = D.dishes;
            // With no dishes configured the slot stays empty and Fill is retried every Tick.
            if (pool.Count == 0) return;
            // Same weighted roll as elsewhere, falling back to the last dish if rounding leaves
            // pick above zero.
            float pick = Random.value * pool.Sum(d => d.weight);
            s.dish = pool[pool.Count - 1];
            foreach (var d in pool)
            {
                pick -= d.weight;
                if (pick <= 0f) { s.dish = d; break; }
            }
            float t = 1f - TimeLeft / Data.duration;
            // Example: dirt 900 with dirtGrowth 1.3 at half-shift gives 900 × 1.15 = 1035.
            s.total = s.left = s.dish.dirt * Mathf.Lerp(1f, D.dirtGrowth, t);
            Show(s);
        }

        private void Scrub(Slot s, float amount)
        {
            s.left -= amount;
            Sfx.Play("scrub", 0.7f, 1f, 0.15f, 0.14f);
            // Not clean yet: only the visuals update.
            if (s.left > 0f) { Show(s); return; }
            washed++;
            Sfx.Play("sparkle", 1f, 1f, 0.04f, 0.05f);
            Sfx.Play("coin", 0.45f, 1f, 0.04f, 0.05f);
            Earn(s.dish.pay);
            FloatingText.Show(Area, s.root.anchoredPosition + new Vector2(0f, 120f), $"✨ +{s.dish.pay}{Run.character.currencyIcon}", Theme.Good, 44);
            s.dish = null;
            s.wait = Random.Range(0.2f, 0.45f);
            Show(s);
        }

        public override void DebugAutoPlay()
        {
            var s = slots.FirstOrDefault(x => x.dish != null);
            // Each call removes a fixed 350 units, so a 900-dirt dish takes three calls.
            if (s != null) Scrub(s, 350f);
        }
    }
}
