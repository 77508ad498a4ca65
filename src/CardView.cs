/*
 * Builds card faces as UI hierarchies. Create assembles a full card from CardData with title,
 * subtitle and an optional single-use badge, on top of the bare body that Frame draws: art window,
 * picture or emoji, frame artwork or a coloured fallback, suit icon and corner text. Children are
 * added back to front, so later ones such as the frame artwork and the corner text draw over
 * earlier ones. Zone turns rectangles given in frame-texture pixels into layout units, and
 * FrameName picks the frame sprite key that Frame looks up.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    // The card face. All coordinates are in pixels of the frame texture
    // and are scaled down to layout units by K.
    public static class CardView
    {
        public const float Width = 240f;
        public const float Height = 338f;
        /// <summary>
        /// K maps 256 texture pixels to 120 layout units, so the 240-unit card width corresponds to
        /// 512 texture pixels.
        /// </summary>
        const float K = 120f / 256f;   // frame texture pixels to layout units

        /// <summary>
        /// A bad card gets the bad frame whatever its suit; a card with no suit gets the special
        /// frame.
        /// </summary>
        public static string FrameName(Suit suit, bool bad)
        {
            if (bad) return "frame_bad";
            return suit == Suit.None ? "frame_special" : "frame_suit_" + Names.Key(suit);
        }

        public static RectTransform Create(Transform parent, CardData card, string name = "Card", CardRating? rating = null)
        {
            // Same priority as FrameName: bad cards show the bad-card icon, suitless cards get
            // null, which makes Frame skip the suit icon.
            var suitKey = card.bad ? "ui_bad_card" : card.suit == Suit.None ? null : "suit_" + Names.Key(card.suit);
            var body = Frame(parent, name, FrameName(card.suit, card.bad),
                Theme.CardColor(card), suitKey, card.art, card.emoji, CardText.Corner(card, rating));
            var title = UIKit.Label(body, "Title", card.title, 24, Theme.Text, TextAlignmentOptions.Center, FontStyles.Bold);
            // Example: x 40 becomes 18.75, y 446 becomes 209.06, and the 432 × 112 pixel box
            // becomes 202.5 × 52.5 layout units.
            Zone(title.rectTransform, 40, 446, 472, 558);
            title.enableAutoSizing = true; title.fontSizeMin = 14f; title.fontSizeMax = 24f;
            // Trim removes the leading space when the card has no tag icons.
            var sub = UIKit.Label(body, "Sub", (Names.Icons(card.tags) + " " + CardText.Sub(card, rating)).Trim(), 24, Theme.TextMuted, TextAlignmentOptions.Center, FontStyles.Bold);
            Zone(sub.rectTransform, 40, 566, 472, 684);
            sub.enableAutoSizing = true; sub.fontSizeMin = 13f; sub.fontSizeMax = 24f;

            if (card.singleUse)
            {
                var badge = UIKit.Picture(body, "Once", "badge_count", true);
                // When the badge sprite is missing, a plain circle takes its place.
                var r = badge != null ? badge.rectTransform : UIKit.Circle(body, "Once", Theme.Background).rectTransform;
                UIKit.Anchor(r, new Vector2(1, 0), new Vector2(.5f, .5f), -12, 12, 50, 50);
                // The raycast target is switched on so the tooltip attached below receives pointer
                // events.
                r.GetComponent<Image>().raycastTarget = true;
                UIKit.Stretch(UIKit.Label(r, "Value", "1×", 21, Theme.TextLight, TextAlignmentOptions.Center, FontStyles.Bold).rectTransform, 0, 0, 0, 0);
                TooltipTrigger.Attach(r.GetComponent<Image>(), () => "Одноразовая");
            }
            return body;
        }

        // The bare card: frame, art or emoji, suit icon and the corner text.
        public static RectTransform Frame(Transform parent, string name, string frame, Color fallback,
            string suitIcon, Sprite picture, string emoji, string corner)
        {
            var body = UIKit.NewRect(name, parent);
            body.sizeDelta = new Vector2(Width, Height);

            // The window behind the art, filled with the panel colour.
            Zone(UIKit.Img(body, "Window", Theme.Panel).rectTransform, 44, 154, 468, 424);
            if (picture != null)
            {
                var pic = UIKit.Img(body, "Picture", Color.white, picture);
                Zone(pic.rectTransform, 48, 158, 464, 420);
                pic.preserveAspect = true;                 // the art keeps its proportions
            }
            else if (!string.IsNullOrEmpty(emoji))
                Zone(UIKit.Label(body, "Emoji", emoji, 76, Color.white, TextAlignmentOptions.Center, FontStyles.Normal).rectTransform, 48, 158, 464, 420);

            var frameImage = Art.Get(frame);
            if (frameImage != null)
                UIKit.Stretch(UIKit.Img(body, "Frame", Color.white, frameImage).rectTransform, 0, 0, 0, 0);
            else
            {
                // Without artwork the whole frame is filled with colour.
                var plain = UIKit.Panel(body, "Frame", fallback);
                UIKit.Stretch(plain.rectTransform, 0, 0, 0, 0);
                // Moved to the back so the window, picture and emoji added earlier draw over the
                // coloured fill.
                plain.transform.SetAsFirstSibling();
                // The plate spans the title and subtitle zones and the corner box spans the corner
                // text zone, giving that text a panel background where the artwork is absent.
                Zone(UIKit.Panel(body, "Plate", Theme.Panel).rectTransform, 30, 442, 482, 690);
                Zone(UIKit.Panel(body, "CornerBox", Theme.Panel).rectTransform, 296, 34, 486, 130);
            }

            if (suitIcon != null)
            {
                var suit = UIKit.Picture(body, "Suit", suitIcon, true);
                // A missing suit sprite simply leaves the corner without an icon.
                if (suit != null) Zone(suit.rectTransform, 22, 22, 142, 142);
            }
            var cornerText = UIKit.Label(body, "Corner", corner, 34, Theme.Text, TextAlignmentOptions.Center, FontStyles.Bold);
            Zone(cornerText.rectTransform, 302, 38, 480, 122);
            // Without wrapping, auto-sizing shrinks a long corner value down to 16 instead of
            // breaking it onto a second line.
            cornerText.textWrappingMode = TextWrappingModes.NoWrap;
            cornerText.enableAutoSizing = true; cornerText.fontSizeMin = 16f; cornerText.fontSizeMax = 34f;
            return body;
        }

        /// <summary>
        /// Both corners are multiplied by K, and the right and bottom edges become width and
        /// height.
        /// </summary>
        public static void Zone(RectTransform rt, float x0, float y0, float x1, float y1)
            => UIKit.Place(rt, x0 * K, y0 * K, (x1 - x0) * K, (y1 - y0) * K);
    }
}
