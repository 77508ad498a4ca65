/*
 * Base class for timed side-job minigames. Spawn creates a stretched rect, attaches the subclass
 * and fills its state, then calls Build. After StartShift, Update subtracts frame time each frame
 * and calls Tick. When time runs out, Update calls EndShift, which runs OnEnd before raising
 * Ended.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Базовый класс подработки: таймер смены, заработок и событие окончания.
    /// </summary>
    public abstract class WorkGame : MonoBehaviour
    {
        public WorkGameData Data { get; private set; }
        public RunState Run { get; private set; }
        public RectTransform Area { get; private set; }

        public int Earned { get; private set; }
        public float TimeLeft { get; private set; }
        public bool Running { get; private set; }
        public bool Finished { get; private set; }

        public event Action Ended;
        public virtual string Summary => "";

        public static T Spawn<T>(WorkGameData data, RectTransform parent, RunState run) where T : WorkGame
        {
            // Data, Run and Area are assigned before Build, so a subclass's Build can read them.
            var area = UIKit.Stretch(UIKit.NewRect(typeof(T).Name, parent));
            var game = area.gameObject.AddComponent<T>();
            game.Data = data;
            game.Run = run;
            game.Area = area;
            game.TimeLeft = data.duration;
            game.Build();
            return game;
        }

        /// <summary>Запускает смену, если она ещё не шла и не закончилась</summary>
        public void StartShift()
        {
            // Once a shift has finished it cannot be started again.
            if (Running || Finished) return;
            Running = true;
            OnStart();
        }

        public void EndShift()
        {
            // This guard makes a second call do nothing, whether manual or from the timer, so
            // OnEnd and Ended run at most once.
            if (Finished) return;
            Running = false;
            Finished = true;
            OnEnd();
            Ended?.Invoke();
        }

        protected abstract void Build();
        protected virtual void OnStart() { }
        protected virtual void Tick(float dt) { }
        protected virtual void OnEnd() { }

        /// <summary>
        /// Earnings are clamped at zero: with 3 earned, Earn(-5) leaves 0, not -2.
        /// </summary>
        protected void Earn(int amount) => Earned = Mathf.Max(0, Earned + amount);

        public virtual void DebugAutoPlay() { }

        void Update()
        {
            if (!Running) return;
            TimeLeft -= Time.deltaTime;
            Tick(Time.deltaTime);
            // Tick runs before this check, so the final frame still reaches Tick even when it
            // pushes TimeLeft below zero.
            if (TimeLeft <= 0) { TimeLeft = 0; EndShift(); }
        }
    }
}
