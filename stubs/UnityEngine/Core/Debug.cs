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

        public static void LogWarning(object message)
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

        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace ?? string.Empty;
            string first = trace.Split('\n')[0].Trim();
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (first.Length > 0 ? " (" + first + ")" : string.Empty), trace);
        }
    }
}
