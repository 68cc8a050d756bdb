// Stand-in for Unity's UnityEngine.Application: a running player build whose data folder the host sets.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string persistentPath = Path.Combine(Path.GetTempPath(), "UnityPersistentData");

        // Every log line, as Unity reports it (the host and tests listen here).
        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get => persistentPath;
            set => persistentPath = value;
        }

        public static bool isPlaying => true;

        public static bool isEditor => false;

        public static bool isFocused => true;

        public static string version => "1.0";

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            if (EngineLoop.quitRequested) return;
            Lifecycle.SendToAll("OnApplicationQuit");
            EngineLoop.quitRequested = true;
        }

        public static void OpenURL(string url) { }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null) return;
            try { handler(condition, stackTrace, type); }
            catch (Exception) { }
        }
    }
}
