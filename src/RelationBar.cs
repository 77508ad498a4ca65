/*
 * Shows the relation meter, which has a sprite build when both the frame and fill sprites exist
 * and a panel-plus-emoji build otherwise. Set records the target and max and starts a red or green
 * flash when the value falls or rises. Update moves the shown value toward the target and fades
 * the flash. Apply redraws the number, the fill and the flame size or frame from the shown value.
 * The build is chosen once in Create, and Apply branches on that choice every frame.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Шкала отношений. Пустая — угасает, полная — костёр.
    ///
    /// С арт-паком — рамка, вертикальная заливка и огонь-индикатор у вершины, кадр которого
    /// зависит от уровня. Без арт-пака — запасной вариант: столбик и эмодзи-огонь.
    /// Поверх шкалы всегда выводится число.
    /// </summary>
    public class RelationBar : MonoBehaviour
    {
        // Внутренняя полоска заливки занимает от 8,33% до 91,67% высоты рамки.
        private const float MeterW = 140f, MeterH = 720f;
        /// <summary>
        /// The fill sprite's visible strip spans FillFrom up to FillFrom+FillRange, so f=0 maps to
        /// 0.0833 and f=1 maps to 0.9166.
        /// </summary>
        private const float FillFrom = 0.0833f, FillRange = 0.8333f;
        private static readonly Vector2 FlameAnchor = new Vector2(0.5f, 0.96944445f);
        private static readonly Vector2 FlamePivot = new Vector2(0.5f, 0.094f); // низ спрайта за кромкой прогресса

        private RectTransform rt;
        private Image fill, flame;
        private TextMeshProUGUI flameEmoji, number;
        private bool art;
        /// <summary>
        /// shown is the animated displayed value, target is the last value passed to Set, and flash
        /// is an intensity that fades from 1 to 0.
        /// </summary>
        private float shown, target, flash;
        private Color flashColor;

        public static RelationBar Create(Transform parent, string name = "Relation")
        {
            var rt = UIKit.NewRect(name, parent);
            var bar = rt.gameObject.AddComponent<RelationBar>();
            bar.rt = rt;
            // Both of these sprites are required; the back sprite is optional and checked for null
            // below.
            bar.art = Art.Has("meter_frame") && Art.Has("meter_fill");
            if (bar.art)
            {
                var back = UIKit.Picture(rt, "Back", "meter_back", false);
                if (back != null) UIKit.Stretch(back.rectTransform, 0, 0, 0, 0);
                bar.fill = UIKit.Img(rt, "Fill", Color.white, Art.Get("meter_fill"), false);
                UIKit.Stretch(bar.fill.rectTransform, 0, 0, 0, 0);
                // Vertical fill with origin 0, which is the bottom, so the bar rises from below.
                bar.fill.type = Image.Type.Filled; bar.fill.fillMethod = Image.FillMethod.Vertical; bar.fill.fillOrigin = 0;
                // The frame takes raycasts so it can carry the tooltip; in the fallback build the
                // back panel carries it.
                var frame = UIKit.Img(rt, "Frame", Color.white, Art.Get("meter_frame"), true);
                UIKit.Stretch(frame.rectTransform, 0, 0, 0, 0);
                TooltipTrigger.Attach(frame, () => "Отношения. Погаснут — она уйдёт");
                // The flame has no sprite until Apply picks a frame.
                bar.flame = UIKit.Img(rt, "Flame", Color.white, null, false);
                bar.flame.rectTransform.anchorMin = bar.flame.rectTransform.anchorMax = FlameAnchor;
                bar.flame.rectTransform.pivot = FlamePivot;
                bar.flame.rectTransform.anchoredPosition = Vector2.zero;
            }
            else
            {
                var back = UIKit.Panel(rt, "Back", Theme.Background, raycast: true);
                UIKit.Stretch(back.rectTransform, 0, 0, 0, 0);
                bar.fill = UIKit.Panel(rt, "Fill", Theme.Spark, raycast: false);
                bar.fill.rectTransform.anchorMin = Vector2.zero;
                bar.fill.rectTransform.anchorMax = Vector2.one;
                bar.fill.rectTransform.offsetMin = new Vector2(6, 6);
                bar.fill.rectTransform.offsetMax = new Vector2(-6, -6);
                bar.flameEmoji = UIKit.Label(rt, "Flame", "🔥", 70f, Color.white, TextAlignmentOptions.Center, FontStyles.Normal);
                // Anchored at the top centre with a bottom pivot, so the emoji sits above the bar.
                UIKit.Anchor(bar.flameEmoji.rectTransform, new Vector2(0.5f, 1), new Vector2(0.5f, 0), 0, 4, 160, 110);
                TooltipTrigger.Attach(back, () => "Отношения. Погаснут — она уйдёт");
            }
            bar.number = UIKit.Label(rt, "Number", "", 44f, Theme.TextLight, TextAlignmentOptions.Center, FontStyles.Bold);
            // Anchored at the bottom with a top pivot, so the number sits just below the bar.
            UIKit.Anchor(bar.number.rectTransform, new Vector2(0.5f, 0), new Vector2(0.5f, 1), 0, -2, 200, 56);
            bar.number.outlineWidth = 0.25f;
            bar.number.outlineColor = new Color32(30, 18, 34, 230);
            return bar;
        }

        public void Set(int value, int maxValue, bool instant = false)
        {
            // Compares against the rounded previous target. An instant Set never flashes. Because
            // target starts at 0, a first animated Set to a non-zero value flashes green.
            if (!instant && value != Mathf.RoundToInt(target)) { flashColor = value < target ? Theme.Bad : Theme.Good; flash = 1f; }
            target = value;
            // max is at least 1, so Apply never divides by zero.
            max = Mathf.Max(1, maxValue);
            if (instant) shown = value;
            Apply();
        }

        private float max = 100f;

        private void Update()
        {
            // Speed is at least 30 units per second, or four times the remaining gap. A gap of 100
            // starts at 400 per second and slows as it closes, down to the floor of 30.
            shown = Mathf.MoveTowards(shown, target, Time.deltaTime * Mathf.Max(30f, Mathf.Abs(target - shown) * 4f));
            // A full flash fades in 1/1.6 ≈ 0.63 s.
            flash = Mathf.MoveTowards(flash, 0f, Time.deltaTime * 1.6f);
            Apply();
        }

        private void Apply()
        {
            float f = Mathf.Clamp01(shown / max);
            number.text = Mathf.RoundToInt(shown).ToString();
            number.color = Color.Lerp(Theme.TextLight, flashColor, flash); // красный/зелёный мигают от шкалы
            if (art)
            {
                fill.fillAmount = FillFrom + FillRange * f; // только видимая часть заливки
                // Frame 0 is used only when the shown value rounds to zero. Otherwise quarters of
                // f pick frames 1 to 4, so f=0.6 gives 3.
                int step = shown <= 0.5f ? 0 : f > 0.75f ? 4 : f > 0.5f ? 3 : f > 0.25f ? 2 : 1;
                var spark = Art.Get($"flame_{step}");
                // A missing sprite leaves the previous frame in place, and a sprite is assigned
                // only when it changes.
                if (spark != null && flame.sprite != spark) flame.sprite = spark;
                // The flame scales with the meter's real width against the 140-unit design width,
                // growing up to 20% more at the flash peak. A width of 70 gives 128×128.
                float grow = rt.rect.width / MeterW * (1f + flash * 0.2f);
                flame.rectTransform.sizeDelta = new Vector2(256f, 256f) * grow;
                return;
            }
            fill.rectTransform.anchorMax = new Vector2(1, f);
            fill.enabled = f > 0.001f;
            // The fill blends from Bad to Spark and reaches Spark at f ≥ 0.4, then mixes toward
            // the flash colour by up to 80%.
            fill.color = Color.Lerp(Color.Lerp(Theme.Bad, Theme.Spark, Mathf.Clamp01(f * 2.5f)), flashColor, flash * 0.8f);
            // The emoji grows from 0.55 to 1.15 with the fill, plus up to 25% at the flash peak.
            float scale = Mathf.Lerp(0.55f, 1.15f, f) * (1f + flash * 0.25f);
            flameEmoji.rectTransform.localScale = new Vector3(scale, scale, 1);
        }
    }
}
