// Stand-in for UnityEngine.Resources (Unity cannot be had here): loads what the host registered with Host.AddResource.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static T As<T>(Object o) where T : Object => o as T ?? (o is GameObject go ? go.GetComponent<T>() : null);
        public static T Load<T>(string path) where T : Object => Host.resources.TryGetValue(path, out var o) ? As<T>(o) : null;
        public static Object Load(string path) => Host.resources.TryGetValue(path, out var o) ? o : null;
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var l = new List<T>();
            foreach (var kv in Host.resources)
                if ((path == "" || kv.Key.StartsWith(path.TrimEnd('/') + "/")) && As<T>(kv.Value) is T t) l.Add(t);
            return l.ToArray();
        }
    }
}
