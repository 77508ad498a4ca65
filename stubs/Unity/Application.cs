// Stand-in for UnityEngine's Time, Application, Debug, Screen, ScreenCapture and LayerMask. Time is
// simulated: each frame is 1 / Application.targetFrameRate seconds (60 when unset).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // Unity measures this from the real time between frames. Here a frame's real length
            // never matters, so the paced host and -autotest advance simulated time identically.
            unscaledDeltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            deltaTime = unscaledDeltaTime * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static int targetFrameRate { get; set; } = -1;
        public static bool isEditor => false;
        public static string version => "0.1";

        /// <summary>PERSISTENT_DATA_PATH points it elsewhere (the tests use a temporary folder).</summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is string path && path.Length > 0 ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LoversQuarrel");

        /// <summary>
        /// Unity also sends OnApplicationQuit to each MonoBehaviour and destroys the scene on exit.
        /// This stub only raises quitting.
        /// </summary>
        public static void Quit(int exitCode = 0)
        {
            if (Engine.quitRequested) return;
            Engine.quitRequested = true;
            Engine.exitCode = exitCode;
            PlayerPrefs.Save();
            quitting?.Invoke();
        }

        internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);

        internal static void ClearEvents()
        {
            logMessageReceived = null;
            quitting = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message?.ToString(), "");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString(), "");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString(), Environment.StackTrace);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        static void Write(LogType type, string message, string stack)
        {
            var line = type == LogType.Log ? message : $"{type}: {message}";
            if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(line);
            else Console.Error.WriteLine(line + Environment.NewLine + stack);
            Application.Log(message, stack, type);
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static bool fullScreen { get; set; }
    }

    public static class ScreenCapture
    {
        /// <summary>No renderer: no image is written, the path is logged.</summary>
        public static void CaptureScreenshot(string filename) => Debug.Log("[ScreenCapture] " + filename);
    }

    public static class LayerMask
    {
        /// <summary>
        /// Unity also knows its other built-in layers, such as "Water" (4), and the project's own
        /// layers. Here every name but these two gives -1.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "UI" ? 5 : layerName == "Default" ? 0 : -1;
    }
}
