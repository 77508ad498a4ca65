/*
 * Eases a button's uniform scale toward a target that pointer events set: 1.04 while hovered, 0.95
 * while pressed, 1 otherwise. Update moves toward it in unscaled time. Interactability comes from
 * a Selectable on the same object; without one, the button counts as interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>Hover grow, press shrink and a soft sound. Tweened in unscaled time so it
    /// works while the match is paused for a popup.</summary>
    public class ButtonFeel : MonoBehaviour,
        IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        float target = 1f;
        bool hovered;
        Selectable selectable;

        void Awake() => selectable = GetComponent<Selectable>();

        bool Interactable => selectable == null || selectable.IsInteractable();

        public void OnPointerEnter(PointerEventData e)
        {
            hovered = true;
            target = Interactable ? 1.04f : 1f;
            if (Interactable) Sfx.Play("hover", 0.5f, 1f, 0.08f, 0.05f);
        }

        public void OnPointerExit(PointerEventData e)
        {
            hovered = false;
            target = 1f;
        }

        public void OnPointerDown(PointerEventData e)
        {
            if (Interactable) target = 0.95f;
            // A press on a disabled button leaves the target as it is and plays "error" instead of
            // "click".
            Sfx.Play(Interactable ? "click" : "error", Interactable ? 1f : 0.6f, 1f, 0.04f, 0.05f);
        }

        public void OnPointerUp(PointerEventData e) => target = hovered && Interactable ? 1.04f : 1f;

        void Update()
        {
            // At 60 fps the factor is about 0.23, so each frame closes roughly a quarter of the
            // gap. Only x is read, so any non-uniform scale becomes uniform.
            float s = Mathf.Lerp(transform.localScale.x, target, Time.unscaledDeltaTime * 14f);
            transform.localScale = new Vector3(s, s, 1f);
        }
    }
}
