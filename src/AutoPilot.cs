using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LoversQuarrel
{
    /// <summary>
    /// Снимает скриншоты и гоняет мини-ран:
    ///   1) Unity.exe ... -autotest            — отдельное приложение
    ///   2) в редакторе: LoversQuarrel.Autotest = 1 в EditorPrefs
    /// Скриншоты в Logs/autotest (в редакторе) или persistentDataPath/autotest.
    /// При ошибках в логе процесс выходит с кодом 1.
    /// </summary>
    public class AutoPilot : MonoBehaviour
    {
        public const string EditorKey = "LoversQuarrel.Autotest";

        private string dir;
        private bool bannerShot;
        private int shotIndex;
        private int errors;
        private float startedAt;

        public static bool Requested
        {
            get
            {
                if (Array.Exists(Environment.GetCommandLineArgs(), a => a == "-autotest")) return true;
#if UNITY_EDITOR
                return UnityEditor.EditorPrefs.GetInt(EditorKey, 0) != 0;
#else
                return false;
#endif
            }
        }

        private void OnEnable() { Application.logMessageReceived += OnLog; }
        private void OnDisable() { Application.logMessageReceived -= OnLog; }

        private void OnLog(string message, string stack, LogType type)
        {
            if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception) errors++;
        }

        private void Update()
        {
            // страховка от зависания
            if (Time.realtimeSinceStartup - startedAt > 480)
            {
                Debug.LogError("[AutoPilot] таймаут");
                Finish(2);
            }
        }

        private void Finish(int code)
        {
            enabled = false;
            StopAllCoroutines();
            Time.timeScale = 1f;
#if UNITY_EDITOR
            UnityEditor.EditorApplication.isPlaying = false;
#else
            Application.Quit(code);
#endif
        }

        private IEnumerator Start()
        {
            startedAt = Time.realtimeSinceStartup;
            Time.timeScale = 2f;
            dir = ArgValue("-autotestDir") ?? (Application.isEditor
                ? Path.GetFullPath("Logs/autotest")
                : Path.Combine(Application.persistentDataPath, "autotest"));
            if (Directory.Exists(dir))
            {
                foreach (var pg in Directory.GetFiles(dir, "*.png")) File.Delete(pg);
            }
            Directory.CreateDirectory(dir);
            Debug.Log("[AutoPilot] старт, скриншоты: " + dir);

            yield return Shot("menu");

            // обучение
            yield return Click("Btn_Tutorial");
            yield return PlayTutorial();
            yield return Click("Btn_TutMenu");

            yield return Click("Btn_Play");
            yield return Shot("characters");
            yield return Click("Pick_chef");
            yield return Shot("girls");
            yield return Click("Pick_city");
            yield return Shot("meet");
            yield return Click("Btn_ToWork");

            int guard = 0;
            while (!run.IsOver && !run.won && guard++ < 30)
            {
                bool first = run.day == 1;
                if (first) yield return Shot("work_intro");
                yield return Click("Btn_StartWork");
                var work = FindAnyObjectByType<WorkGame>();
                bool workShot = false;
                while (!work.Finished && work.TimeLeft > 0.4f)
                {
                    work.DebugAutoPlay();
                    if ((first || run.day <= 4) && !workShot && work.TimeLeft < work.Data.duration - 3f)
                    {
                        workShot = true;
                        yield return Shot("work_day" + run.day + "_playing");
                    }
                    yield return new WaitForSeconds(0.3f);
                }
                work.EndShift();
                yield return null;
                if (first) yield return Shot("work_result");
                if (Has("Btn_ToKitchen"))
                {
                    yield return Click("Btn_ToKitchen");
                    if (first) yield return Shot("kitchen");
                    for (int i = 0; i < 3; i++) yield return Click("Cook_" + i, settle: false, required: false);
                    if (first) yield return Shot("kitchen_cooked");
                }
                yield return Click("Btn_ToShop");
                if (first) yield return Shot("shop");
                for (int i = 0; i < 3; i++) yield return Click("BuyItem_" + i, settle: false, required: false);
                yield return Click("Buy_0", settle: false, required: false);
                if (run.day == 3) yield return Shot("shop_day3");
                if (first)
                {
                    yield return Click("Btn_Deck", settle: false);
                    yield return Shot("deck");
                    yield return Click("Btn_CloseDeck", settle: false);
                    yield return Click("Btn_Dossier", settle: false);
                    yield return Shot("dossier");
                    yield return Click("Btn_CloseDossier", settle: false);
                    yield return Click("Btn_Settings", settle: false);
                    yield return Shot("settings");
                    yield return Click("Btn_CloseSettings", settle: false);
                }
                if (run.day > 12) run.ChangeRelation(5 - run.relation); // ускоряем рутину в середине рана
                yield return Click("Btn_ToFight");
                yield return PlayFight(first || run.IsBossDay);
            }
            yield return Shot("gameover");
            Debug.Log($"[AutoPilot] {(run.won ? "ПОБЕДА" : "она ушла")}, пережито дней: {(run.won ? run.day : run.DaysSurvived)}, отношения {run.relation}, ошибок в логе: {errors}");
            Debug.Log(errors == 0 ? "AUTOTEST OK" : "AUTOTEST FAILED");
            Finish(errors == 0 ? 0 : 1);
        }

        /// <summary>Обучение ссорой: жмём Далее по подсказкам, на каждом шаге играем вещи и карты по разрешённым правилам.</summary>
        private IEnumerator PlayTutorial()
        {
            yield return WaitTransitions();
            var screen = (FightScreen)Game.Instance.Current;
            var fight = screen.Fight;
            int shotStep = 0;
            float deadline = Time.time + 120;
            while (!Has("Btn_TutMenu") && Time.time < deadline)
            {
                if (screen.TutorialStep != shotStep)
                {
                    shotStep = screen.TutorialStep;
                    yield return Shot(string.Format("tut_{0:00}", shotStep));
                }
                var next = screen.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "Btn_TutNext");
                if (next != null)
                {
                    next.onClick.Invoke();
                }
                else if (screen.CanPlay)
                {
                    var item = run.pocket.FirstOrDefault(i => screen.TutorialAllowsItem(i) && fight.CanUse(i));
                    if (item != null)
                    {
                        screen.UseItem(item);
                    }
                    else
                    {
                        var card = fight.Hand.Where(screen.TutorialAllowsCard).OrderByDescending(fight.Score).FirstOrDefault();
                        if (card != null) screen.PlayCard(card);
                    }
                }
                yield return new WaitForSeconds(0.1f);
            }
            bool reached = Has("Btn_TutMenu");
            Debug.Log($"[AutoPilot] обучение: подсказок {screen.TutorialStep}, реплик {fight.Round}/{fight.Rounds}, отношения {run.relation}");
            if (!reached) Debug.LogError("[AutoPilot] обучение не дошло до конца");
            yield return new WaitForSeconds(0.5f);
            yield return Shot("tut_end");
        }

        /// <summary>Ссора: баннер-кадры, 1–2 скриншота в середине, концовка.</summary>
        private IEnumerator PlayFight(bool shots)
        {
            yield return WaitTransitions();
            var screen = (FightScreen)Game.Instance.Current;
            var fight = screen.Fight;
            int day = run.day;
            int before = run.relation;
            int shot = 0;
            float deadline = Time.time + 120;
            while (!fight.Over && Time.time < deadline)
            {
                var next = screen.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "Btn_BannerNext");
                if (next != null)
                {
                    if (!bannerShot) { bannerShot = true; yield return Shot("fight_day" + day + "_banner"); }
                    next.onClick.Invoke();
                }
                else if (screen.CanPlay && run.pocket.Any(fight.CanUse))
                {
                    var item = run.pocket.First(fight.CanUse);
                    screen.UseItem(item);
                    Debug.Log($"[AutoPilot] вещь «{item.title}»: отношения {run.relation}, в руке {fight.Hand.Count}");
                }
                else if (screen.CanPlay && fight.Hand.Count > 0)
                {
                    if (shots && shot < 2 && fight.Round == 1 + shot * 2)
                    {
                        shot++;
                        yield return Shot("fight_day" + day + "_move" + fight.Round);
                    }
                    screen.PlayCard(fight.Hand.OrderByDescending(c => fight.Score(c)).First());
                }
                yield return new WaitForSeconds(0.1f);
            }
            if (!fight.Over) Debug.LogError("[AutoPilot] ссора не закончилась за 2 минуты");
            var concl = screen.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "Btn_BannerNext");
            if (concl != null) concl.onClick.Invoke();
            Debug.Log($"[AutoPilot] день {day} «{fight.Quarrel.title}»: реплик {fight.Round}/{fight.Rounds}, отношения {before} → {run.relation}");
            float endBy = Time.time + 20;
            while (Time.time < endBy && !screen.GetComponentsInChildren<Button>().Any(b => b.name == "Btn_FightDone"))
                yield return new WaitForSeconds(0.2f);
            yield return new WaitForSeconds(0.5f);
            if (shots || run.IsOver) yield return Shot("fight_day" + day + "_end");
            yield return Click("Btn_FightDone");
        }

        private RunState run => GameSession.Run;

        private static bool Has(string name)
        {
            return Game.Instance.Current != null && Game.Instance.Current.GetComponentsInChildren<Button>().Any(b => b.name == name);
        }

        private IEnumerator Click(string name, bool settle = true, bool required = true)
        {
            yield return WaitTransitions();
            var btn = Game.Instance.Current.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == name && b.IsInteractable());
            if (btn == null)
            {
                if (required) Debug.LogError("[AutoPilot] кнопка не найдена или неактивна: " + name);
                yield break;
            }
            btn.onClick.Invoke();
            yield return null;
            if (settle) yield return WaitTransitions();
        }

        private static IEnumerator WaitTransitions()
        {
            while (Game.Instance.IsTransitioning) yield return null;
        }

        private IEnumerator Shot(string label)
        {
            yield return WaitTransitions();
            yield return new WaitForSecondsRealtime(0.3f);
            ScreenCapture.CaptureScreenshot(Path.Combine(dir, $"{++shotIndex:00}_{label}.png"));
            yield return null;
            yield return null;
        }

        private static string ArgValue(string key)
        {
            var args = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(args, key);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        }
    }
}
