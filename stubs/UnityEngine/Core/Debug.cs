// Stand-in for Unity's UnityEngine.Debug: log lines go to the console; drawing and pausing do nothing.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object gate = new object();

        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => Write(LogType.Log, Text(message), null);

        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), null);

        /// <summary>
        /// The context argument is ignored here and in the LogError overload; Unity uses it to
        /// highlight that object in the editor.
        /// </summary>
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message), null);

        public static void LogError(object message) => Write(LogType.Error, Text(message), null);

        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message), null);

        public static void LogException(Exception exception)
        {
            if (exception == null) return;
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void Break() { }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static string Text(object message) => message == null ? "Null" : message.ToString();

        static void Write(LogType type, string message, string stackTrace)
        {
            lock (gate)
            {
                switch (type)
                {
                    case LogType.Log:
                        Console.Out.WriteLine(message);
                        break;
                    case LogType.Warning:
                        Console.Out.WriteLine("Warning: " + message);
                        break;
                    case LogType.Exception:
                        Console.Error.WriteLine(message);
                        if (!string.IsNullOrEmpty(stackTrace)) Console.Error.WriteLine(stackTrace);
                        break;
                    default:
                        Console.Error.WriteLine("Error: " + message);
                        break;
                }
            }
            Application.RaiseLog(message, stackTrace ?? "", type);
        }
    }
}
