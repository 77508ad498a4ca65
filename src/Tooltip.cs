/*
 * TooltipTrigger components on Graphics drive a single lazily built hover card. Pointer-enter
 * evaluates the trigger's delegate and passes the string to Show, while pointer-exit or disabling
 * the trigger hides it. Show builds the card on first use through Get, which needs
 * Game.Instance.Overlay to exist, then sizes it to the text, brings it to the front and places it.
 * Update keeps it beside the pointer while it stays active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace LoversQuarrel
{
    // One shared hover card on the Overlay canvas. Text is resolved on pointer-enter,
    // never cached.
    public class Tooltip : MonoBehaviour
    {
        const float MaxWidth = 460f;
        static Tooltip instance;

        RectTransform rt;
        TextMeshProUGUI label;

        static Tooltip Get()
        {
            if (instance != null) return instance;
            Image img = UIKit.Panel(Game.Instance.Overlay, "Tooltip", new Color(.1f, .06f, .12f, .95f));
            instance = img.gameObject.AddComponent<Tooltip>();
            instance.rt = img.rectTransform;
            instance.rt.anchorMin = instance.rt.anchorMax = new Vector2(.5f, .5f);
            instance.label = UIKit.Label(img.transform, "Text", "", 22, Theme.TextLight, TextAlignmentOptions.TopLeft);
            instance.label.rectTransform.Stretch(14, 10, 14, 10);
            img.gameObject.SetActive(false);
            return instance;
        }

        public static void Show(string text)
        {
            // Null or empty text returns early and leaves any card already shown untouched.
            if (string.IsNullOrEmpty(text)) return;
            Tooltip tip = Get();
            tip.label.text = text;
            Vector2 ideal = tip.label.GetPreferredValues(text, MaxWidth, 0);
            // Width caps at MaxWidth, and the added 28 and 22 leave room for the label's 14-unit
            // side insets and 10-unit top and bottom insets, e.g. a 300 by 60 text gives a 328 by
            // 82 card.
            tip.rt.sizeDelta = new Vector2(Mathf.Min(ideal.x, MaxWidth) + 28, ideal.y + 22);
            tip.rt.SetAsLastSibling();
            tip.gameObject.SetActive(true);
            tip.Follow();
        }

        public static void Hide()
        {
            if (instance != null) instance.gameObject.SetActive(false);
        }

        void Update() => Follow();

        // Trails the pointer with a small offset and flips to its other side near the
        // right and bottom screen edges.
        void Follow()
        {
            if (Mouse.current == null) return;
            RectTransform parent = (RectTransform)rt.parent;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parent,
                Mouse.current.position.ReadValue(), null, out Vector2 p);
            Vector2 half = parent.rect.size * .5f;
            // Flips when the card would come within 24 of the parent's edge: with half.x 960, p.x
            // 800 and a 200-wide card, 1024 > 960, so the pivot moves right and the card extends
            // leftward from 782.
            bool right = p.x + rt.sizeDelta.x + 24 > half.x;
            bool below = p.y - rt.sizeDelta.y - 24 < -half.y;
            rt.pivot = new Vector2(right ? 1 : 0, below ? 0 : 1);
            rt.anchoredPosition = p + new Vector2(right ? -18 : 18, below ? 18 : -18);
        }
    }

    // Attach to anything with a Graphic; `text` resolves at hover time.
    public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public System.Func<string> text;

        public static void Attach(Graphic target, System.Func<string> text)
        {
            // Raycasting is forced on because pointer enter and exit events only reach graphics
            // that take raycasts.
            target.raycastTarget = true;
            TooltipTrigger t = target.gameObject.AddComponent<TooltipTrigger>();
            t.text = text;
        }

        public void OnPointerEnter(PointerEventData e) => Tooltip.Show(text?.Invoke());
        public void OnPointerExit(PointerEventData e) => Tooltip.Hide();
        void OnDisable() => Tooltip.Hide();
    }
}
