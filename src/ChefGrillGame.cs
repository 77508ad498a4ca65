/*
 * Runs a grill timing game. Each pan cooks one food at a time while a marker slides along a bar
 * from 0 to 1, and clicking the pan takes the food off. Build lays out D.pans pans. Tick either
 * counts down an empty pan's wait until Fill picks a weighted-random food, or advances the marker
 * and burns the food when it reaches 1. Take scores a click against the green window. Finish and
 * OnEnd empty pans. Show redraws a pan from its fields and is called after every change to its
 * food or window.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// «Повар: гриль» — на сковородах жарятся продукты, маркер ползёт по полоске.
    /// Снять нужно, пока он в зелёной зоне: раньше или позже — продукт пропал,
    /// дошёл до конца — сгорел, и за это штраф.
    /// </summary>
    public class ChefGrillGame : WorkGame
    {
        /// <summary>
        /// Only read by Summary: perfect counts takes inside the green window, burnt counts foods
        /// whose marker reached the end.
        /// </summary>
        private int perfect, burnt;

        /// <summary>
        /// Per-pan state. A null food means the pan is empty and wait counts down to the next Fill;
        /// otherwise progress is the marker's position as a fraction of the bar and speed is that
        /// fraction gained per second.
        /// </summary>
        private class Pan
        {
            public RectTransform root;
            public RectTransform green;
            public RectTransform red;
            public RectTransform marker;
            public TextMeshProUGUI icon;
            public GrillFood food;
            public float progress;
            public float speed;
            public float greenStart;
            public float greenEnd;
            public float wait;
            /// <summary>
            /// Bounds are inclusive on both ends, matching the checks in Take; DebugAutoPlay uses
            /// this to pick pans.
            /// </summary>
            public bool InGreen => food != null && progress >= greenStart && progress <= greenEnd;
        }

        private readonly List<Pan> pans = new List<Pan>();

        private ChefGrillData D => (ChefGrillData)Data;
        public override string Summary => $"👌×{perfect}   🔥×{burnt}";

        protected override void Build()
        {
            // Centers the row 400 apart: with 3 pans i−1 gives offsets −400, 0, 400; with 2 pans,
            // −200 and 200.
            for (int i = 0; i < D.pans; i++)
                pans.Add(BuildPan(i, (i - (D.pans - 1) / 2f) * 400f));
        }

        private Pan BuildPan(int index, float x)
        {
            // Staggered first waits (0.2, 0.55, 0.9 s for three pans) so pans do not all fill on
            // the same frame.
            var pan = new Pan { wait = 0.2f + index * 0.35f };
            // The whole pan is the click target; the lambda captures this pan object, so each
            // button always takes from its own pan.
            var button = UIKit.ClickArea(Area, $"Pan_{index}", Theme.PanelDark, () => Take(pan));
            pan.root = UIKit.Center(UIKit.Rt(button), x, 0f, 340f, 440f);
            var plate = UIKit.Center(UIKit.Circle(pan.root, "Plate", Theme.Hex("2B2B33")).rectTransform, 0f, 60f, 280f, 280f);
            pan.icon = UIKit.Label(plate, "Icon", "", 150);
            UIKit.Stretch(pan.icon.rectTransform);
            var bar = UIKit.Center(UIKit.Img(pan.root, "Bar", Theme.Background, null, false).rectTransform, 0f, -150f, 290f, 44f);
            pan.green = UIKit.Img(bar, "Green", Theme.Good, null, false).rectTransform;
            pan.red = UIKit.Img(bar, "Red", Theme.Bad, null, false).rectTransform;
            pan.marker = UIKit.Img(bar, "Marker", Color.white, null, false).rectTransform;
            pan.marker.sizeDelta = new Vector2(12f, 64f);
            // The pan starts empty, so this hides the bar pieces and clears the icon.
            Show(pan);
            return pan;
        }

        protected override void Tick(float dt)
        {
            foreach (var pan in pans)
            {
                if (pan.food == null)
                {
                    pan.wait -= dt;
                    if (pan.wait <= 0f) Fill(pan);
                    continue;
                }
                // With speed = 1/cookTime, progress reaches 1 after exactly cookTime seconds of
                // ticks.
                pan.progress += pan.speed * dt;
                SetMarker(pan);
                // Finish sets food to null, so a burnt pan is counted and charged once and then
                // waits like any emptied pan.
                if (pan.progress >= 1f)
                {
                    burnt++;
                    Earn(-D.burnPenalty);
                    Sfx.Play("burn", 1f, 1f, 0.04f, 0.05f);
                    Finish(pan, $"🔥 −{D.burnPenalty}{Run.character.currencyIcon}", Theme.Bad);
                }
            }
        }

        protected override void OnEnd()
        {
            foreach (var pan in pans) { pan.food = null; Show(pan); }
        }

        private void Fill(Pan pan)
        {
            // Foods without an item are skipped. If none remain the pan stays empty with wait at
            // or below zero, so Fill is retried on every Tick.
            var pool = D.foods.Where(f => f.item != null).ToList();
            if (pool.Count == 0) return;
            Sfx.Play("sizzle", 0.5f, 1f, 0.1f, 0.15f);

            // Weighted roll: weights 1 and 3 give a total of 4; a pick of 2.5 becomes 1.5 after
            // the first food and −1.5 after the second, so the second is chosen. Defaulting to the
            // last food covers a pick left just above zero by float rounding.
            float pick = Random.value * pool.Sum(f => f.weight);
            pan.food = pool[pool.Count - 1];
            foreach (var f in pool) { pick -= f.weight; if (pick <= 0f) { pan.food = f; break; } }

            // t grows from 0 toward 1 as TimeLeft falls over the shift, moving cook time and
            // window width from their start values to their end values.
            float t = 1f - TimeLeft / Data.duration;
            pan.progress = 0f;
            // Example: cook time 4 s with a random factor of 1.0 gives speed 0.25 per second.
            pan.speed = 1f / (Mathf.Lerp(D.cookTimeStart, D.cookTimeEnd, t) * Random.Range(0.8f, 1.25f));
            float width = Mathf.Lerp(D.greenWidthStart, D.greenWidthEnd, t);
            // The window starts no earlier than 0.45 and ends no later than 0.95. With width 0.2
            // the start falls in 0.45–0.75, which always leaves a red strip before burning at 1.
            pan.greenStart = Random.Range(0.45f, 0.95f - width);
            pan.greenEnd = pan.greenStart + width;
            Show(pan);
        }

        private void Show(Pan pan)
        {
            bool cooking = pan.food != null;
            pan.icon.text = cooking ? pan.food.item.emoji : "";
            pan.green.gameObject.SetActive(cooking);
            pan.red.gameObject.SetActive(cooking);
            pan.marker.gameObject.SetActive(cooking);
            if (!cooking) return;
            Span(pan.green, pan.greenStart, pan.greenEnd);
            Span(pan.red, pan.greenEnd, 1f);
            SetMarker(pan);
        }

        /// <summary>
        /// Anchors the rect to a horizontal fraction of the bar and zeroes its offsets, so it
        /// exactly covers from..to across the full height.
        /// </summary>
        private static void Span(RectTransform rt, float from, float to)
        {
            rt.anchorMin = new Vector2(from, 0f);
            rt.anchorMax = new Vector2(to, 1f);
            rt.offsetMin = rt.offsetMax = Vector2.zero;
        }

        private static void SetMarker(Pan pan)
        {
            // Clamped because progress can pass 1 on the frame the food burns, and the marker must
            // stay on the bar.
            var at = new Vector2(Mathf.Clamp01(pan.progress), 0.5f);
            pan.marker.anchorMin = pan.marker.anchorMax = at;
            pan.marker.anchoredPosition = Vector2.zero;
        }

        private void Take(Pan pan)
        {
            // Clicks on an empty pan or outside a running shift do nothing.
            if (!Running || pan.food == null) return;
            // Too early or too late loses the food with no pay and no penalty; only burning costs
            // money.
            if (pan.progress < pan.greenStart)
            {
                Finish(pan, "❄️ рано", Theme.TextDim);
                Sfx.Play("miss", 1f, 1f, 0.04f, 0.05f);
                return;
            }
            if (pan.progress > pan.greenEnd)
            {
                Finish(pan, "💨 поздно", Theme.TextDim);
                Sfx.Play("miss", 1f, 1f, 0.04f, 0.05f);
                return;
            }
            Sfx.Play("ding", 1f, 1f, 0.04f, 0.05f);
            Sfx.Play("coin", 0.45f, 1f, 0.04f, 0.05f);
            var food = pan.food;
            perfect++;
            Earn(food.pay);
            string text = $"👌 +{food.pay}{Run.character.currencyIcon}";
            // Independent of pay, a leftoverChance roll also adds one of the food's item to the
            // run.
            if (Random.value < D.leftoverChance)
            {
                Run.AddItem(food.item, 1);
                text += "  🧊+" + food.item.emoji;
            }
            Finish(pan, text, Theme.Good);
        }

        private void Finish(Pan pan, string text, Color color)
        {
            FloatingText.Show(Area, pan.root.anchoredPosition + new Vector2(0f, 120f), text, color, 40);
            pan.food = null;
            // An emptied pan waits 0.25–0.6 s before Fill gives it a new food.
            pan.wait = Random.Range(0.25f, 0.6f);
            Show(pan);
        }

        public override void DebugAutoPlay()
        {
            // A snapshot list is needed because Take empties pans while they are being selected.
            foreach (var pan in pans.Where(p => p.InGreen).ToList())
                Take(pan);
        }
    }
}
