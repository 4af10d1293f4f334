// Stand-in for Unity's Debug (UnityEngine): log lines go to Engine.LogOutput (standard output by default); errors are also kept in Engine.Errors.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Write("", message);
        public static void LogWarning(object message) => Engine.Write("Warning: ", message);
        public static void LogError(object message) => Engine.Error(Convert.ToString(message));
        public static void LogException(Exception exception) => Engine.Error(exception.ToString());
    }
}
