// Stand-in for the Unity engine: Debug logging to the console (also kept in Headless.Logs).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type switch
            {
                LogType.Warning => "Warning: ",
                LogType.Error => "Error: ",
                LogType.Assert => "Assert: ",
                LogType.Exception => "Exception: ",
                _ => string.Empty,
            };
            lock (Headless.Logs) Headless.Logs.Add(prefix + text);
            if (Headless.EchoLog)
            {
                if (type == LogType.Log) Console.WriteLine(text);
                else Console.WriteLine(prefix + text);
            }
            string stack = message is Exception e ? e.StackTrace ?? string.Empty : string.Empty;
            try { Application.RaiseLog(message is Exception ex ? ex.GetType().Name + ": " + ex.Message : text, stack, type); }
            catch (Exception) { }
        }
    }
}
