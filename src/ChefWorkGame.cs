/*
 * Defines the cutting settings, the Product entry and a board game where items slide left and are
 * struck with the mouse. Tick spawns an item when its timer runs out, with spawn gaps shortening
 * and speed rising over the shift. It then moves every item, drops those past the left edge and
 * handles input. Items are either products or a hand, which costs a penalty when struck. Holding
 * the left button and dragging strikes each item the pointer newly enters. Strike cleans a dirty
 * product first, then removes one cut per strike, and on the last cut pays out and counts it.
 * Remove is the single path that takes an item off the list.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Настройки работы «Повар: нарезка»: продукты, рука на доске, лишнее в холодильник и темп.
    /// </summary>
    [CreateAssetMenu(menuName = "Милые бранятся/Работа/Повар: нарезка", fileName = "Work_ChefCutting")]
    public class ChefWorkData : WorkGameData
    {
        /// <summary>
        /// Builds a ChefWorkGame driven by this asset.
        /// </summary>
        public override WorkGame Create(RectTransform area, RunState run) => WorkGame.Spawn<ChefWorkGame>(this, area, run);

        public List<Product> products = new List<Product>();
        [Header("Рука на доске")]
        public string handEmoji = "✋";
        public int handPenalty = 10;
        /// <summary>
        /// Rolled on each spawn, before a product is chosen.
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
        /// <summary>
        /// Products whose item is null are skipped when spawning and counting.
        /// </summary>
        public ItemData item;
        [Tooltip("Сначала почистить (один удар), потом резать")] public bool needsCleaning;
        [Min(1)] public int cuts = 1;
        [Min(0)] public int pay = 1;
        [Min(0.01f)] public float weight = 1f;
    }

    /// <summary>
    /// Нарезка: продукты едут по доске → режешь → отправляешь в витрину.
    /// Грязный продукт сначала моешь кликом → чистый → режешь → в витрину.
    /// Задел руку → штраф.
    /// </summary>
    public class ChefWorkGame : WorkGame
    {
        ChefWorkData D => (ChefWorkData)Data;

        class Item
        {
            public RectTransform rt;
            public TextMeshProUGUI pips;
            public GameObject bubbles;
            public Product product;   // null = рука
            /// <summary>
            /// Strikes still needed to finish, counted only after the product is clean.
            /// </summary>
            public int cutsLeft;
            public bool dirty;
        }

        readonly List<Item> items = new List<Item>();
        /// <summary>
        /// Finished count per item; a missing key means zero.
        /// </summary>
        readonly Dictionary<ItemData, int> cut = new Dictionary<ItemData, int>();
        RectTransform board;
        TextMeshProUGUI counter;
        /// <summary>
        /// The item under the pointer on the previous held frame, so a drag strikes an item once on
        /// entry instead of every frame.
        /// </summary>
        Item lastSwiped;
        /// <summary>
        /// spawnTimer counts down to the next spawn; shake is the seconds of board shake remaining.
        /// </summary>
        float spawnTimer, shake;
        int handsCut;

        /// <summary>
        /// Three lane heights; each spawn picks one and adds ±15 of jitter.
        /// </summary>
        static readonly float[] Lanes = { 190, 0, -190 };
        const float Size = 150f;

        public override string Summary => CounterText() + (handsCut > 0 ? $"   ✋×{handsCut}" : "");

        protected override void Build()
        {
            board = UIKit.Stretch(UIKit.Panel(Area, "Board", Theme.Hex("C69C6D")).rectTransform, 0, 50, 0, 10);
            // Счётчик нарезанного
            counter = UIKit.Label(Area, "Counter", "", 34, Theme.TextLight, TextAlignmentOptions.Left, FontStyles.Bold);
            UIKit.Anchor(counter.rectTransform, new Vector2(0, 1), new Vector2(0, 1), 10, 0, 700, 48);
            counter.text = CounterText();
        }

        /// <summary>
        /// One entry per product with an item; two products sharing an item both show the same
        /// total.
        /// </summary>
        string CounterText() => string.Join("   ",
            D.products.Where(p => p.item != null)
                .Select(p => $"{p.item.emoji}×{(cut.TryGetValue(p.item, out int n) ? n : 0)}"));

        protected override void Tick(float dt)
        {
            // t grows from 0 toward 1 as TimeLeft falls, driving the tempo.
            float t = 1f - TimeLeft / Data.duration;

            spawnTimer -= dt;
            if (spawnTimer <= 0)
            {
                Spawn();
                // Example: 1.1 and 0.55 at t = 0.5 give 0.825 s, then ×0.8–1.2 gives 0.66–0.99 s
                // until the next spawn.
                spawnTimer = Mathf.Lerp(D.spawnIntervalStart, D.spawnIntervalEnd, t) * Random.Range(0.8f, 1.2f);
            }

            float speed = Mathf.Lerp(D.speedStart, D.speedEnd, t);
            // Removal threshold: half the board width plus a full Size left of centre, so items
            // leave only once fully off the board.
            float left = -board.rect.width / 2 - Size;
            // Iterates backwards because Remove deletes from items inside the loop.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var it = items[i];
                it.rt.anchoredPosition += Vector2.left * (speed * dt);
                float s = Mathf.Lerp(it.rt.localScale.x, 1f, dt * 12f);   // масштаб возвращается к 1 после удара
                it.rt.localScale = new Vector3(s, s, 1);
                if (it.rt.anchoredPosition.x < left) Remove(it);
            }

            HandleInput();

            // встряска доски от удара по руке
            if (shake > 0) { shake -= dt; board.anchoredPosition = Random.insideUnitCircle * (14f * shake / 0.3f); }
            else board.anchoredPosition = Vector2.zero;
        }

        protected override void OnEnd()
        {
            // Iterates a copy because Remove changes items.
            foreach (var it in items.ToList()) Remove(it);
        }

        // ----------------------------------------------------------- спавн

        void Spawn()
        {
            // A hand skips the product roll. With no valid product nothing spawns, but Tick still
            // resets the timer.
            bool hand = Random.value < D.handChance;
            Product p = hand ? null : PickProduct();
            if (!hand && p == null) return;

            var rt = UIKit.NewRect(hand ? "Hand" : "Product", board);
            // Starts just past the right edge, half an item beyond it.
            float spawnX = board.rect.width / 2 + Size / 2;
            float y = Lanes[Random.Range(0, Lanes.Length)] + Random.Range(-15f, 15f);
            UIKit.Center(rt, spawnX, y, Size, Size);

            // тарелочка под предметом
            UIKit.Stretch(UIKit.Circle(rt, "Plate", new Color(1, 1, 1, hand ? 0.15f : 0.35f)).rectTransform, 0, 0, 0, 0);
            UIKit.Stretch(UIKit.Label(rt, "Icon", hand ? D.handEmoji : p.item.emoji, 96).rectTransform, 0, 0, 0, 0);

            var it = new Item { rt = rt, product = p };
            if (!hand)
            {
                it.cutsLeft = p.cuts;
                it.dirty = p.needsCleaning;
                it.pips = UIKit.Label(rt, "Pips", "", 30, Theme.Text, style: FontStyles.Bold);
                // Pips sit above the item.
                UIKit.Anchor(it.pips.rectTransform, new Vector2(0.5f, 0), new Vector2(0.5f, 1), 0, 4, 220, 40);

                if (it.dirty)
                {
                    var b = UIKit.Label(rt, "Bubbles", "🧼", 56);
                    UIKit.Anchor(b.rectTransform, Vector2.one, new Vector2(0.5f, 0.5f), -16, -16, 70, 70);
                    it.bubbles = b.gameObject;
                }
                UpdatePips(it);
            }
            items.Add(it);
        }

        Product PickProduct()
        {
            var pool = D.products.Where(p => p.item != null).ToList();
            if (pool.Count == 0) return null;
            float total = pool.Sum(p => p.weight), roll = Random.value * total;
            foreach (var p in pool)
            {
                roll -= p.weight;
                if (roll <= 0) return p;
            }
            return pool[pool.Count - 1];
        }

        /// <summary>
        /// Example: a dirty product needing 3 cuts shows the soap mark plus three dots.
        /// </summary>
        void UpdatePips(Item it) =>
            it.pips.text = (it.dirty ? "🧼" : "") + new string('●', it.cutsLeft);

        void Remove(Item it)
        {
            items.Remove(it);
            // Cleared so HandleInput never compares against a destroyed item.
            if (lastSwiped == it) lastSwiped = null;
            Destroy(it.rt.gameObject);
        }

        // --------------------------------------------------------- касание

        void HandleInput()
        {
            var mouse = Mouse.current;
            // Releasing the button forgets lastSwiped, so the next press can strike the same item
            // again.
            if (mouse == null || !mouse.leftButton.isPressed) { lastSwiped = null; return; }

            Vector2 pos = mouse.position.ReadValue();
            // Takes the last match in the list, the newest spawn, which as the later sibling on
            // the board is drawn on top of older overlapping items.
            Item hit = items.LastOrDefault(it => RectTransformUtility.RectangleContainsScreenPoint(it.rt, pos, null));
            // Strikes on a fresh press, or on entering a different item during a drag; staying
            // over the same item strikes nothing more.
            if (hit != null && (mouse.leftButton.wasPressedThisFrame || hit != lastSwiped))
                Strike(hit);
            lastSwiped = hit;
        }

        void Strike(Item it)
        {
            Vector2 at = it.rt.anchoredPosition;

            if (it.product == null)   // рука
            {
                Earn(-D.handPenalty);
                Sfx.Play("ouch", 1, 1, 0.04f, 0.05f);
                handsCut++;
                shake = 0.3f;
                FloatingText.Show(board, at, $"Ай! −{D.handPenalty}{Run.character.currencyIcon}", Theme.Bad, 48);
                Remove(it);
                return;
            }

            // Pops the item to 1.25; Tick eases it back to 1.
            it.rt.localScale = Vector3.one * 1.25f;

            // Cleaning uses up a whole strike and does not reduce cutsLeft.
            if (it.dirty)      // сначала моем
            {
                Sfx.Play("splash", 1, 1, 0.04f, 0.05f);
                it.dirty = false;
                Destroy(it.bubbles);
                UpdatePips(it);
                return;
            }

            Sfx.Play("chop", 0.9f, 1f, 0.12f, 0.03f);
            // Pre-decrement: an item with cuts = 1 finishes on its first cut.
            if (--it.cutsLeft > 0) { UpdatePips(it); return; }

            // отправились в витрину 📦
            var p = it.product;
            Sfx.Play("coin", 0.45f, 1f, 0.03f, 0.03f);
            Earn(p.pay);
            cut[p.item] = (cut.TryGetValue(p.item, out int n) ? n : 0) + 1;
            counter.text = CounterText();

            string msg = $"🔪+{p.pay}{Run.character.currencyIcon}";
            if (Random.value < D.leftoverChance)
            {
                Run.AddItem(p.item, 1);
                msg += $"  🧊+{p.item.emoji}";
            }
            FloatingText.Show(board, at, msg, Theme.Good, 38);
            Remove(it);
        }

        // -------------------------------------------------------- отладка

        public override void DebugAutoPlay()
        {
            // Skips hands so auto-play never pays the penalty; each call gives one strike.
            var it = items.FirstOrDefault(i => i.product != null);
            if (it != null) Strike(it);
        }
    }
}
