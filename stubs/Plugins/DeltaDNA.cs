// Stand-in for the deltaDNA analytics SDK (namespace DeltaDNA): keeps the recorded events and logs each; nothing is sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace DeltaDNA
{
    public class Singleton<T> where T : class, new()
    {
        static T instance;
        static Singleton() { Engine.Resetting += () => instance = null; }
        public static T Instance => instance ??= new T();
    }

    public class GameEvent
    {
        public string Name { get; }
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public GameEvent(string name) { Name = name; }
        public GameEvent AddParam(string key, object value) { parameters[key] = value; return this; }
        public override string ToString() =>
            Name + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
    }

    public class DDNA : Singleton<DDNA>
    {
        /// <summary>Every event recorded, in order.</summary>
        public readonly List<GameEvent> events = new List<GameEvent>();

        public void RecordEvent(GameEvent gameEvent)
        {
            events.Add(gameEvent);
            Debug.Log("DDNA event " + gameEvent);
        }
    }
}
