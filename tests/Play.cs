/*
 * Gives each test its own temporary persistent-data folder and a reset Engine, counts logged
 * errors and exceptions, and drives the game through frames. StartGame adds the Game component and
 * settles. Click asserts that a named button on the current screen exists and is interactable,
 * invokes it and settles again, so a following Find or Text reads the screen it led to. Tests run
 * one at a time because the environment variable is process-wide and Engine is reset through
 * static calls.
 */
using System;
using System.IO;
using System.Linq;
using LoversQuarrel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoversQuarrel.Tests
{
    /// <summary>Starts the game as the Player does, on a fresh scene and fresh PlayerPrefs, and drives it.</summary>
    public abstract class Play : IDisposable
    {
        /// <summary>
        /// A new Guid in "N" form per test instance keeps each test's folder apart from every
        /// other's.
        /// </summary>
        protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "lq-tests-" + Guid.NewGuid().ToString("N"));
        protected int errors;

        protected Play()
        {
            // Set before Engine.Reset and before any game object exists, so anything reading this
            // variable sees this test's folder.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataDir);
            Engine.Reset();
            // Only errors and exceptions are counted; warnings and plain logs are not.
            Application.logMessageReceived += (m, s, t) => { if (t == LogType.Error || t == LogType.Exception) errors++; };
        }

        public void Dispose()
        {
            Engine.Reset();
            // Deleted recursively, and only if something created it.
            if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
        }

        protected static GameScreen Screen => Game.Instance.Current;

        protected void StartGame()
        {
            new GameObject("Game").AddComponent<Game>();
            Settle();
        }

        protected static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        /// <summary>Runs frames until no screen change is under way.</summary>
        protected static void Settle()
        {
            Frames(2);
            // The two unconditional frames give a change started by the last action time to show
            // IsTransitioning; the 600-frame cap ends the loop if a transition never finishes.
            for (int i = 0; i < 600 && Game.Instance.IsTransitioning; i++) Engine.Frame();
        }

        /// <summary>
        /// Returns null when no button has that name, which Click turns into a failed assertion.
        /// </summary>
        protected static Button Find(string name) =>
            Screen.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == name);

        /// <summary>Clicks an active, interactable button by name, as AutoPilot does.</summary>
        protected static void Click(string name)
        {
            var b = Find(name);
            Assert.True(b != null, "no button " + name);
            Assert.True(b.IsInteractable(), name + " is not interactable");
            b.onClick.Invoke();
            Settle();
        }

        /// <summary>
        /// First throws if no text has that name.
        /// </summary>
        protected static string Text(string name) =>
            Screen.GetComponentsInChildren<TMP_Text>().First(t => t.name == name).text;
    }
}
