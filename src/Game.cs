/*
 * Builds the whole UI at runtime and switches between screens. Awake creates a screen-space canvas
 * with a background, a layer for screens, an overlay layer and a full-screen fader on top, then
 * adds the music and sound components. Go starts the Switch coroutine. Switch fades the fader in,
 * destroys the old screen, adds the new GameScreen component, calls its Build, starts its track
 * and fades back out. IsTransitioning stays true for the whole switch: further Go calls are
 * ignored, and other code can poll it to wait until a screen is ready.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace LoversQuarrel
{
    /// <summary>Корневой контейнер: сцена из холста, экранов и затемнения для перехода.</summary>
    public class Game : MonoBehaviour
    {
        public static Game Instance { get; private set; }
        public GameScreen Current { get; private set; }
        public bool IsTransitioning { get; private set; }

        private RectTransform screenRoot;
        /// <summary>Слой подсказок и окон, который всегда поверх любого экрана.</summary>
        public RectTransform Overlay { get; private set; }
        private Image fader;
        private Music music;

        private void Awake()
        {
            // This is set first, so the components added below can already reach Game.Instance.
            Instance = this;
            Application.targetFrameRate = 60;
            EmojiFont.Setup();
            BuildCanvas();
            music = gameObject.AddComponent<Music>();
            gameObject.AddComponent<Sfx>();
            // The autotest driver is attached only when it was asked for on the command line or
            // through the editor preference.
            if (AutoPilot.Requested) gameObject.AddComponent<AutoPilot>();
        }

        private void Start()
        {
            Go<MainMenuScreen>();
        }

        private void BuildCanvas()
        {
            var canvasObj = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            canvasObj.layer = LayerMask.NameToLayer("UI");
            canvasObj.transform.SetParent(transform, false);
            var canvas = canvasObj.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            var scaler = canvasObj.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

            var bg = UIKit.Img(canvasObj.transform, "Background", Theme.Background);
            UIKit.Stretch(bg.rectTransform);
            screenRoot = UIKit.Stretch(UIKit.NewRect("Screens", canvasObj.transform));
            Overlay = UIKit.Stretch(UIKit.NewRect("Overlay", canvasObj.transform));
            // The fader is created last, so it draws over both the screens and the overlay; it
            // starts fully transparent.
            fader = UIKit.Img(canvasObj.transform, "Fader", Theme.Background);
            UIKit.Stretch(fader.rectTransform);
            fader.color = Color.clear;
            // An EventSystem is added only if the scene has none, so a second one is never
            // created.
            if (FindAnyObjectByType<EventSystem>() == null)
            {
                new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule)).transform.SetParent(transform);
            }
        }

        /// <summary>Переход на экран: заменяет содержимое экранов. Во время перехода ввод блокируется.</summary>
        public void Go<T>() where T : GameScreen => Go(typeof(T));
        public void Go(System.Type screenType)
        {
            // A request made during a switch is dropped, not queued.
            if (IsTransitioning) return;
            StartCoroutine(Switch(screenType));
        }

        private IEnumerator Switch(System.Type screenType)
        {
            IsTransitioning = true;
            // The opaque-capable fader catches raycasts, so clicks cannot reach the old or new
            // screen until 375 releases it.
            fader.raycastTarget = true;
            Tooltip.Hide();
            // The first screen has nothing to fade out, but it still fades in from the background
            // colour at 374.
            if (Current != null)
            {
                Sfx.Play("whoosh", 0.6f, 1f, 0.04f, 0.05f);
                yield return Fade(0f, 1f, 0.15f);
                Destroy(Current.gameObject);
            }
            var go = UIKit.Stretch(UIKit.NewRect(screenType.Name, screenRoot));
            Current = (GameScreen)go.gameObject.AddComponent(screenType);
            Current.Build();
            music.Play(Current.MusicTrack);
            yield return Fade(1f, 0f, 0.2f);
            fader.raycastTarget = false;
            IsTransitioning = false;
        }

        private IEnumerator Fade(float from, float to, float duration)
        {
            var c = Theme.Background;
            // Unscaled time keeps fade length fixed even when Time.timeScale is changed. For
            // example, at timeScale 2 the fade still lasts 0.15 s.
            for (float t = 0; t < duration; t += Time.unscaledDeltaTime)
            {
                c.a = Mathf.Lerp(from, to, t / duration);
                fader.color = c;
                yield return null;
            }
            // The loop can end a frame short of the goal, so the exact final alpha is set here.
            c.a = to;
            fader.color = c;
        }
    }
}
