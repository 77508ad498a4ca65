using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    // A character on screen: the pose sprite with the face sprite on top.
    // Without art it quietly falls back to the emoji, like every other view.
    public class CharacterView : MonoBehaviour
    {
        public bool HasArt { get; private set; }
        string key, currentPose, currentFace;
        Image pose, face;
        float punch;

        public static CharacterView Create(Transform parent, string name, string key, string fallbackEmoji, float height)
        {
            var rt = UIKit.NewRect(name, parent);
            // The pose art is 1024×1536; the layout height is the only size parameter.
            rt.sizeDelta = new Vector2(height * 1024f / 1536f, height);
            var view = rt.gameObject.AddComponent<CharacterView>();
            view.key = key;
            view.pose = UIKit.Img(rt, "Pose", Color.white); UIKit.Stretch(view.pose.rectTransform, 0, 0, 0, 0);
            view.face = UIKit.Img(rt, "Face", Color.white); UIKit.Stretch(view.face.rectTransform, 0, 0, 0, 0);

            // Both images stay hidden until Set finds a sprite for them.
            view.pose.enabled = view.face.enabled = false;
            // Art is judged by the default pose alone; face sprites are only looked up in Set.
            if (!string.IsNullOrEmpty(key) && Art.Has(key + "_pose_" + DefaultPose(key)))
                view.HasArt = true;
            else
                UIKit.Stretch(UIKit.Label(rt, "Emoji", fallbackEmoji, height * 0.3f, Color.white, TextAlignmentOptions.Center, FontStyles.Normal).rectTransform, 0, 0, 0, 0);
            return view;
        }

        // calm where there is one, otherwise stand.
        static string DefaultPose(string key) => Art.Has(key + "_pose_calm") ? "calm" : "stand";

        public void Set(string poseName, string faceName)
        {
            // Without art the emoji label stays as it is and Set does nothing.
            if (!HasArt)
                return;
            bool changed = false;
            var ps = Art.Get(key + "_pose_" + poseName);
            // A missing sprite keeps the previous pose, and setting the same name again gives no
            // bump.
            if (ps != null && poseName != currentPose)
            {
                pose.sprite = ps; pose.enabled = true; currentPose = poseName; changed = true;
            }
            var fs = Art.Get(key + "_face_" + faceName);
            if (fs != null && faceName != currentFace)
            {
                face.sprite = fs; face.enabled = true; currentFace = faceName; changed = true;
            }
            if (changed)
                punch = 1f;                     // a short bump on every change
        }

        /// <summary>
        /// Restarts the bump even when nothing changed.
        /// </summary>
        public void Bump() => punch = 1f;

        void Update()
        {
            // Once punch hits 0 the scale comes out exactly 1, so the next frame returns here.
            if (punch <= 0f && transform.localScale == Vector3.one)
                return;
            // Falls 4 per second, so a bump lasts 0.25 s. Sin peaks at punch 0.5, giving scale
            // 1.05.
            punch = Mathf.MoveTowards(punch, 0f, Time.deltaTime * 4f);
            float s = 1f + 0.05f * Mathf.Sin(punch * Mathf.PI);     // a gentle change, nothing dancing
            transform.localScale = new Vector3(s, s, 1f);
        }
    }
}
