// Stand-in for the game engine (UnityEngine): the log. Messages go to the console (unless
// Debug.WriteToConsole is off) and into Debug.Messages, which the host and the tests can read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Debug
    {
        public struct Message
        {
            public LogType type;
            public string text;
            public override string ToString() { return type + ": " + text; }
        }

        /// <summary>Everything logged since the host last cleared it.</summary>
        public static readonly List<Message> Messages = new List<Message>();
        public static bool WriteToConsole = true;
        public static bool isDebugBuild { get { return true; } }

        public static event LogCallback logMessageReceived;

        private static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (Messages) Messages.Add(new Message { type = type, text = text });
            if (WriteToConsole) Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            logMessageReceived?.Invoke(text, "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, context); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message, null); }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }

        /// <summary>Pauses the editor; a player (and this stand-in) goes on.</summary>
        public static void Break() { }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
