// Stand-in for the game engine (UnityEngine): the log. Messages go to the console (unless
// Debug.WriteToConsole is off) and into Debug.Messages, which the host and the tests can read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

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

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (Messages) Messages.Add(new Message { type = type, text = text });
            if (WriteToConsole) Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }

        /// <summary>Pauses the editor; a player (and this stand-in) goes on.</summary>
        public static void Break() { }
    }
}
