/*
 * Static builders create uGUI objects in code: NewRect makes a RectTransform on the UI layer, Img
 * and Label add components to it, and panels, buttons, sliders, chips and scroll areas are
 * composed from those. The rounded and circle sprites are generated once by MakeSprite, cached in
 * static fields, then tinted through Image.color. Layout extension methods set anchors, pivot and
 * offsets in one call, with Place using top-left anchoring and downward y. Art-backed builders
 * look sprites up by name through Art.Get and fall back to flat rounded panels when none is found.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LoversQuarrel
{
    // Shared look & build kit for every screen: tactile rounded panels and buttons,
    // a soft-edge circle sprite, TMP labels, icon lists, and vertical scroll areas.
    public static class UIKit
    {
        /// <summary>
        /// Unity's built-in UI layer index, given to every object NewRect creates.
        /// </summary>
        const int UILayer = 5;

        /// <summary>
        /// Built on first access and reused; the 64-pixel texture with a 20-pixel radius gets a
        /// 20-pixel border on every side so sliced drawing keeps the corners round at any size.
        /// </summary>
        public static Sprite RoundedSprite => rounded != null ? rounded : (rounded = MakeSprite(64, 20, true));
        /// <summary>
        /// A 128-pixel texture with radius 64 collapses the inner square to the centre point,
        /// yielding a full unsliced disc.
        /// </summary>
        public static Sprite CircleSprite => circle != null ? circle : (circle = MakeSprite(128, 64, false));

        static Sprite rounded, circle;

        /// <summary>
        /// The half sizes describe a 1920 by 1080 layout centred on the origin.
        /// </summary>
        public const float Margin = 40f, Pad = 24f, ScreenHalfW = 960f, ScreenHalfH = 540f;

        // Centre coordinates for a box whose outer edge sits Margin inside the screen edge.
        public static float BottomY(float h) => Margin - ScreenHalfH + h / 2;
        /// <summary>
        /// For w = 200, LeftX gives 40 - 960 + 100 = -820, so the box's left edge sits at -920, 40
        /// inside the -960 screen edge.
        /// </summary>
        public static float LeftX(float w) => Margin - ScreenHalfW + w / 2;
        public static float RightX(float w) => ScreenHalfW - Margin - w / 2;

        // Icon-led rows. Returns the next free y.
        public static float IconList(Transform parent, IEnumerable<string> lines,
            float x, float y, float w, float rowH, float size, Color? color = null)
        {
            // Rows advance y by rowH in Place's downward coordinates; empty or whitespace lines
            // are skipped without taking a row, so three non-empty lines from y = 0 with rowH 40
            // return 120.
            foreach (string raw in lines)
            {
                string row = raw.Trim();
                if (row.Length == 0) continue;
                SplitIcon(row, out string icon, out string text);

                TextMeshProUGUI i = Label(parent, "Icon", icon, size * 1.15f, color ?? Theme.Text,
                    TextAlignmentOptions.Center);
                // The icon cell is 1.8 sizes wide and the text starts 2.1 sizes in, leaving a
                // 0.3-size gap; at size 20 the icon is 36 wide and the text begins 42 past x.
                i.rectTransform.Place(x, y, size * 1.8f, rowH);

                TextMeshProUGUI t = Label(parent, "Text", text, size, color ?? Theme.Text, TextAlignmentOptions.Left);
                t.rectTransform.Place(x + size * 2.1f, y, w - size * 2.1f, rowH);
                // Auto-sizing can shrink long text down to 60% of size to stay within its row.
                t.enableAutoSizing = true; t.fontSizeMin = size * 0.6f; t.fontSizeMax = size;
                y += rowH;
            }
            return y;
        }

        // Splits a leading icon (a <sprite> tag or the first word) from its text; when no
        // split fits, the whole line stays text.
        public static void SplitIcon(string line, out string icon, out string text)
        {
            int icStart = line.IndexOf("<sprite", StringComparison.Ordinal);
            // A line starting with <sprite splits after the first '>', any other line at the first
            // space; a <sprite further into the line is not treated as the icon.
            int stop = icStart == 0 ? line.IndexOf('>') + 1 : line.IndexOf(' ');
            // An IndexOf miss gives -1 (or 0 after the +1), and a split point past 40 also fails,
            // so a single word like Soup or a 50-character first token stays entirely text with an
            // empty icon.
            if (stop <= 0 || stop > 40) { icon = ""; text = line; return; }
            icon = line.Substring(0, stop).Trim();
            // For "<sprite=3> Hot soup" the icon is the tag and the text is "Hot soup".
            text = line.Substring(stop).Trim();
        }

        // ---- rects: top-left anchored, y downward ----

        public static RectTransform NewRect(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform)) { layer = UILayer };
            RectTransform rt = (RectTransform)go.transform;
            // Passing false keeps the new rect's local values instead of recomputing them to
            // preserve a world position.
            rt.SetParent(parent, false);
            return rt;
        }

        public static RectTransform Center(this RectTransform rt, float x, float y, float w, float h)
        {
            // Anchors and pivot sit at the parent's centre, so x and y offset from that centre
            // with y pointing up.
            rt.pivot = rt.anchorMin = rt.anchorMax = new Vector2(.5f, .5f);
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        public static RectTransform Place(this RectTransform rt, float x, float y, float w, float h)
        {
            // Top-left anchors and pivot with y negated: Place(10, 50, w, h) puts the box's
            // top-left corner 10 right of and 50 below the parent's top-left.
            rt.pivot = rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
            rt.anchoredPosition = new Vector2(x, -y);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        public static RectTransform Anchor(this RectTransform rt, Vector2 anchor, Vector2 pivot, float x, float y, float w, float h)
        {
            // Unlike Place, anchor and pivot are chosen separately and y is used as given, upward.
            rt.anchorMin = rt.anchorMax = anchor;
            rt.pivot = pivot;
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        public static RectTransform Stretch(this RectTransform rt, float left = 0, float top = 0, float right = 0, float bottom = 0)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.pivot = new Vector2(.5f, .5f);
            // offsetMax is measured from the top-right corner, hence the negated right and top;
            // Stretch(14, 10, 14, 10) inside a 300 by 100 parent leaves 272 by 80.
            rt.offsetMin = new Vector2(left, bottom);
            rt.offsetMax = new Vector2(-right, -top);
            return rt;
        }

        public static RectTransform TopStrip(this RectTransform rt, float height, float top = 0, float side = 0)
        {
            rt.anchorMin = new Vector2(0f, 1f); rt.anchorMax = Vector2.one;
            rt.pivot = new Vector2(.5f, 1f);
            // The strip spans the parent's width minus side on each edge and runs from top to top
            // + height below the parent's top edge; height 60 with top 20 covers 20 to 80 units
            // down.
            rt.offsetMin = new Vector2(side, -top - height);
            rt.offsetMax = new Vector2(-side, -top);
            return rt;
        }

        // ---- primitives ----

        public static Image Img(Transform parent, string name, Color color, Sprite sprite = null, bool raycast = false)
        {
            Image img = NewRect(name, parent).gameObject.AddComponent<Image>();
            img.sprite = sprite;
            img.color = color;
            // Raycasting is off by default so decorative images do not swallow pointer events
            // meant for what lies beneath.
            img.raycastTarget = raycast;
            return img;
        }

        public static Image Panel(Transform parent, string name, Color color, bool raycast = false)
        {
            Image img = Img(parent, name, color, RoundedSprite, raycast);
            // Sliced mode uses the sprite border so the rounded corners keep their radius while
            // the panel stretches.
            img.type = Image.Type.Sliced;
            return img;
        }

        public static Image Circle(Transform parent, string name, Color color)
            => Img(parent, name, color, CircleSprite);

        public static Image Sheet(Transform parent, string name, bool raycast = false)
        {
            Image img = Panel(parent, name, Theme.Panel, raycast);
            // The (3, -3) offset reads as a shadow toward the lower right, and useGraphicAlpha
            // fades it with the panel's own alpha.
            Outline o = img.gameObject.AddComponent<Outline>();
            o.effectColor = Theme.Hex("8C6A4F");
            o.effectDistance = new Vector2(3, -3);
            o.useGraphicAlpha = true;
            return img;
        }

        // People face to face: character art when shipped, the emoji head otherwise.
        public static Graphic Portrait(Transform parent, Sprite sprite, string emoji, float emojiSize)
        {
            // A sprite fills the parent inset by 8 with its aspect kept; without one, the emoji
            // label stretches across the whole parent.
            if (sprite != null)
            {
                Image img = Img(parent, "Art", Color.white, sprite);
                img.preserveAspect = true;
                img.rectTransform.Stretch(8, 8, 8, 8);
                return img;
            }
            TextMeshProUGUI t = Label(parent, "Emoji", emoji, emojiSize, Color.white);
            t.rectTransform.Stretch();
            return t;
        }

        public static TextMeshProUGUI Label(Transform parent, string name, string text, float size, Color? color = null,
            TextAlignmentOptions align = TextAlignmentOptions.Center, FontStyles style = FontStyles.Normal)
        {
            TextMeshProUGUI t = NewRect(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
            t.text = text; t.fontSize = size; t.color = color ?? Color.white; t.alignment = align; t.fontStyle = style;
            // Labels never catch raycasts, and using Art.Icons as the sprite asset lets <sprite>
            // tags in any label resolve to icons.
            t.raycastTarget = false; t.spriteAsset = Art.Icons;
            // Overflow lets text run past the rect instead of being cut.
            t.textWrappingMode = TextWrappingModes.Normal; t.overflowMode = TextOverflowModes.Overflow;
            return t;
        }

        public static Button Btn(Transform parent, string name, string text, Color color,
            Action onClick, float fontSize = 34)
        {
            // Accent or Good buttons get the primary skin, Bad the danger skin, and every other
            // color the secondary one.
            string sprite = color == Theme.Accent || color == Theme.Good ? "btn_primary"
                : color == Theme.Bad ? "btn_danger" : "btn_secondary";
            Sprite skin = Art.Get(sprite);
            if (skin == null)
            {
                // No shipped skin: the flat rounded rect.
                Button plain = ClickArea(parent, name, color, onClick);
                // Without a skin, the caption color follows the fill's brightness through TextOn.
                Label(plain.transform, "Label", text, fontSize, TextOn(color), style: FontStyles.Bold).rectTransform.Stretch(14, 6, 14, 6);
                return plain;
            }

            Image img = Img(parent, name, Color.white, skin, true);
            img.type = Image.Type.Sliced;
            img.pixelsPerUnitMultiplier = 2.2f; // crisper 9-slice edges at UI scale

            Button b = img.gameObject.AddComponent<Button>();
            b.targetGraphic = img;
            // SpriteSwap replaces the sprite on press and disable; the pressed sprite is the skin
            // name plus _pressed, while all skins share btn_disabled.
            b.transition = Selectable.Transition.SpriteSwap;
            b.spriteState = new SpriteState
            {
                pressedSprite = Art.Get(sprite + "_pressed"),
                disabledSprite = Art.Get("btn_disabled"),
            };
            // Turning navigation off stops keyboard or gamepad input from moving selection between
            // controls.
            Navigation nav = b.navigation; nav.mode = Navigation.Mode.None; b.navigation = nav;
            // The Action is wrapped because onClick takes a UnityAction; a null onClick leaves the
            // button with no listener.
            if (onClick != null) b.onClick.AddListener(() => onClick());
            img.gameObject.AddComponent<ButtonFeel>();

            // Only the danger skin gets light text; the others use the dark Theme.Text.
            TextMeshProUGUI lbl = Label(b.transform, "Label", text, fontSize,
                sprite == "btn_danger" ? Theme.TextLight : Theme.Text,
                TextAlignmentOptions.Center, FontStyles.Bold);
            lbl.rectTransform.Stretch(18, 4, 18, 12); // nudge the caption above the painted shadow
            // Auto-sizing lets a long caption shrink from fontSize down to 14 rather than spill
            // off the skin.
            lbl.enableAutoSizing = true; lbl.fontSizeMin = 14; lbl.fontSizeMax = fontSize;
            return b;
        }

        // Asset-backed panel when shipped; the flat fallback panel when not.
        public static Image ArtPanel(Transform parent, string name, string sprite, Color fallback,
            float pixelsPerUnit = 1.6f, bool raycast = false)
        {
            Sprite s = Art.Get(sprite);
            // With no sprite found, this is exactly Panel with the fallback color.
            if (s == null) return Panel(parent, name, fallback, raycast);
            Image img = Img(parent, name, Color.white, s, raycast);
            img.type = Image.Type.Sliced;
            img.pixelsPerUnitMultiplier = pixelsPerUnit;
            return img;
        }

        // Free-aspect illustration. Silent when absent.
        public static Image Picture(Transform parent, string name, string sprite, bool preserveAspect = true)
        {
            Sprite s = Art.Get(sprite);
            // Returns null when the sprite is missing, so callers must check before using the
            // result.
            if (s == null) return null;
            Image img = Img(parent, name, Color.white, s);
            img.preserveAspect = preserveAspect;
            return img;
        }

        // Flat rounded hit target with press feedback.
        public static Button ClickArea(Transform parent, string name, Color color, Action onClick)
        {
            Image img = Panel(parent, name, color, true);
            Button b = img.gameObject.AddComponent<Button>();
            b.targetGraphic = img;
            // The tint colors multiply the panel's own color: white leaves it as set, and pressed
            // at 0.8 darkens it by a fifth.
            ColorBlock colors = b.colors;
            colors.normalColor = Color.white;
            colors.highlightedColor = new Color(.93f, .93f, .93f);
            colors.pressedColor = new Color(.8f, .8f, .8f);
            colors.selectedColor = Color.white;
            colors.disabledColor = new Color(.55f, .55f, .55f, .75f);
            b.colors = colors;
            Navigation nav = b.navigation; nav.mode = Navigation.Mode.None; b.navigation = nav;
            if (onClick != null) b.onClick.AddListener(() => onClick());
            img.gameObject.AddComponent<ButtonFeel>();
            return b;
        }

        // Horizontal slider; the fill is Theme.Accent.
        public static Slider Slider(Transform parent, string name, float value)
        {
            RectTransform channel = NewRect(name, parent);
            // Back and FillArea are inset 10 above and below, making the track thinner than the
            // channel.
            Panel(channel, "Back", Theme.PanelDark, true).rectTransform.Stretch(0, 10, 0, 10);
            RectTransform fillArea = NewRect("FillArea", channel).Stretch(0, 10, 0, 10);
            Image fill = Panel(fillArea, "Fill", Theme.Accent); fill.rectTransform.Stretch();
            // The 18-unit side insets equal half the 36-wide knob, so the knob stays inside the
            // channel at both 0 and 1.
            RectTransform handleArea = NewRect("HandleArea", channel).Stretch(18, 0, 18, 0);
            Image knob = Circle(handleArea, "Handle", Theme.Panel);
            // Height 0 lets the knob take the handle area's full height, since the Slider
            // stretches the handle's anchors vertically.
            knob.rectTransform.sizeDelta = new Vector2(36, 0);
            Outline o = knob.gameObject.AddComponent<Outline>();
            o.effectColor = Theme.Accent; o.effectDistance = new Vector2(3, -3);
            Slider s = channel.gameObject.AddComponent<Slider>();
            s.fillRect = fill.rectTransform; s.handleRect = knob.rectTransform;
            s.targetGraphic = knob; s.direction = UnityEngine.UI.Slider.Direction.LeftToRight;
            // The value is a fraction from 0 to 1.
            s.minValue = 0; s.maxValue = 1; s.value = value;
            Navigation nav = s.navigation; nav.mode = Navigation.Mode.None; s.navigation = nav;
            return s;
        }

        /// <summary>
        /// Returns the first TextMeshProUGUI under the button, inactive ones included; for Btn that
        /// is its caption label.
        /// </summary>
        public static TextMeshProUGUI Caption(this Button b) => b.GetComponentInChildren<TextMeshProUGUI>(true);

        public static RectTransform Rt(this Component c) => (RectTransform)c.transform;

        /// <summary>
        /// Bright backgrounds get dark text: white has luma 1 and gets Theme.Text, while pure red
        /// has 0.299 and gets Theme.TextLight.
        /// </summary>
        public static Color TextOn(Color bg)
            => Luma(bg) > .6f ? Theme.Text : Theme.TextLight;

        // Rounded chips in a row; `center` pins the row about x = 0. A chip with a tip
        // shows it on hover.
        public static void Chips(RectTransform row, IEnumerable<(string text, string tip, Color color)> chips,
            float height = 42, float fontSize = 24, bool center = false)
        {
            // Existing children are destroyed first so repeated calls rebuild the row; Destroy
            // takes effect at the end of the frame, so the old chips linger until then.
            foreach (Transform child in row) UnityEngine.Object.Destroy(child.gameObject);
            List<(RectTransform box, float w)> placed = new List<(RectTransform, float)>();
            foreach (var c in chips)
            {
                Image img = Panel(row, "Chip", c.color);
                TextMeshProUGUI t = Label(img.transform, "Text", c.text, fontSize, TextOn(c.color), style: FontStyles.Bold);
                t.textWrappingMode = TextWrappingModes.NoWrap;
                t.rectTransform.Stretch();
                // Each chip is its unwrapped text width plus 28 of padding, e.g. 60 units of text
                // gives an 88-wide chip.
                placed.Add((img.rectTransform, t.GetPreferredValues(c.text, 1000, height).x + 28));
                if (!string.IsNullOrEmpty(c.tip))
                {
                    string tip = c.tip;
                    // The tooltip text is fixed when the chip is built and returned at hover time.
                    TooltipTrigger.Attach(img, () => tip);
                }
            }
            // Total is chip widths plus 8-unit gaps: chips of 88 and 100 give 196, so a centred
            // row starts at -98 and places the second chip at -2; with no chips, total ends at -8
            // but nothing is placed.
            float total = 0;
            foreach (var p in placed) total += p.w + 8;
            total -= 8;
            float x = center ? -total / 2 : 0;
            Vector2 pivot = center ? new Vector2(.5f, .5f) : new Vector2(0, .5f);
            foreach (var p in placed)
            {
                // The pivot is the chip's left-middle, so x marks its left edge measured from the
                // row's centre or left edge.
                p.box.Anchor(pivot, new Vector2(0, .5f), x, 0, p.w, height);
                x += p.w + 8;
            }
        }

        // Masked vertical scroll area; returns the content that grows downward.
        public static RectTransform ScrollArea(Transform parent, string name)
        {
            RectTransform rt = NewRect(name, parent);
            // A clear Image gives the area a raycast surface so wheel and drag input register over
            // empty space.
            rt.gameObject.AddComponent<Image>().color = Color.clear;
            rt.gameObject.AddComponent<RectMask2D>();
            ScrollRect sr = rt.gameObject.AddComponent<ScrollRect>();
            // Scrolling is vertical only and clamped at both ends, with no elastic overshoot.
            sr.horizontal = false; sr.movementType = ScrollRect.MovementType.Clamped;
            sr.scrollSensitivity = 40f;

            RectTransform content = NewRect("Content", rt);
            // The content spans the full width from the top, and the ContentSizeFitter sets its
            // height from the preferred height of layout components on it, so it grows downward.
            content.anchorMin = new Vector2(0, 1); content.anchorMax = Vector2.one;
            content.pivot = new Vector2(.5f, 1);
            content.offsetMin = content.offsetMax = Vector2.zero;
            content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            // The masked area itself serves as the viewport.
            sr.viewport = rt; sr.content = content;
            return content;
        }

        /// <summary>
        /// Weighted brightness in which green counts most and blue least.
        /// </summary>
        static float Luma(Color c) => 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;

        // Soft-edged white texture; Image.color multiplies it.
        static Sprite MakeSprite(int size, int radius, bool sliced)
        {
            // Each pixel's alpha depends on its distance to the square inset by radius on every
            // side: zero distance is opaque, and beyond radius it fades out over about one pixel.
            Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
            tex.wrapMode = TextureWrapMode.Clamp; tex.filterMode = FilterMode.Bilinear;
            tex.name = sliced ? "Rounded" : "Circle";
            Color32[] px = new Color32[size * size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    Vector2 p = new Vector2(x + .5f, y + .5f);
                    Vector2 nearest = new Vector2(Mathf.Clamp(p.x, radius, size - radius),
                                                  Mathf.Clamp(p.y, radius, size - radius));
                    // For size 64 and radius 20, the corner pixel centre (0.5, 0.5) is about 27.6
                    // from (20, 20), giving alpha 0; a pixel 20 from the inner square gets alpha
                    // 0.5.
                    float a = Mathf.Clamp01(radius - Vector2.Distance(p, nearest) + .5f);
                    px[y * size + x] = new Color32(255, 255, 255, (byte)(a * 255));
                }
            tex.SetPixels32(px);
            tex.Apply();
            // Only the sliced sprite gets a border, at 100 pixels per unit, and the FullRect mesh
            // type is the one sliced drawing needs.
            Vector4 border = sliced ? new Vector4(radius, radius, radius, radius) : Vector4.zero;
            return Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(.5f, .5f), 100, 0, SpriteMeshType.FullRect, border);
        }
    }
}
