// Stand-in for Unity's Debug: log lines go to standard output and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? string.Empty : type + ": ";
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, stackTrace, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message, string.Empty);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, string.Empty);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, string.Empty);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, string.Empty);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, string.Empty);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, string.Empty);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), string.Empty);
        }

        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace ?? string.Empty;
            string first = trace.Split('\n')[0].Trim();
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (first.Length > 0 ? " (" + first + ")" : string.Empty), trace);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }
    }
}
