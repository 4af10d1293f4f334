// Stand-in for Firebase Analytics: LogEvent records the event and its parameters (and prints them); nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public string Name { get; }
        public long Value { get; }
        public override string ToString() => Name + "=" + Value;
    }

    public static class FirebaseAnalytics
    {
        // Every logged event in order, for tests to read (and clear).
        public static readonly List<(string Name, Parameter[] Parameters)> LoggedEvents = new List<(string, Parameter[])>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            parameters = parameters ?? new Parameter[0];
            LoggedEvents.Add((name, parameters));
            UnityEngine.Debug.Log("[Firebase] " + name + (parameters.Length > 0 ? " " + string.Join(" ", parameters.Select(p => p.ToString())) : ""));
        }
    }
}
