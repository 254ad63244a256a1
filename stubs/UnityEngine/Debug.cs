// Stand-in for Unity's UnityEngine.Debug, written for this project: messages to the console. Errors are
// also counted for the host (Host.ErrorCount, Host.LastError); Host.Quiet silences Log and LogWarning.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            if (Host.Quiet)
                return;
            Console.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            if (Host.Quiet)
                return;
            Console.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            string text = Text(message);
            Host.RecordError(text);
            Console.Error.WriteLine("Error: " + text);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
