// Stand-in for Unity's message dispatch (Unity cannot be had here): finds Awake/Update/SendMessage targets by name, private ones and those of base classes too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        // The methods of that name with no or one parameter, declared on the most derived class that has one.
        static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            found = Array.Empty<MethodInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var l = new List<MethodInfo>();
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) l.Add(m);
                if (l.Count > 0) { found = l.ToArray(); break; }
            }
            return cache[(type, name)] = found;
        }

        // Every frame's Update/FixedUpdate/LateUpdate goes through here: the parameters are read once per method.
        static readonly Dictionary<MethodInfo, ParameterInfo[]> parameters = new Dictionary<MethodInfo, ParameterInfo[]>();
        static ParameterInfo[] Params(MethodInfo m) => parameters.TryGetValue(m, out var ps) ? ps : parameters[m] = m.GetParameters();

        static MethodInfo Pick(MethodInfo[] ms, object value)
        {
            MethodInfo none = null, one = null;
            foreach (var m in ms)
            {
                var ps = Params(m);
                if (ps.Length == 0) none = none ?? m;
                else if (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)) one = one ?? m;
            }
            return value != null ? one ?? none : none ?? one;
        }

        // Calls the method; returns what it returns. Exceptions are logged, as Unity does.
        internal static object Call(object target, string name, object value = null)
        {
            var m = Pick(Find(target.GetType(), name), value);
            if (m == null) return null;
            return Invoke(target, m, value);
        }

        internal static object Invoke(object target, MethodInfo m, object value)
        {
            try { return m.Invoke(target, Params(m).Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // SendMessage: every MonoBehaviour on the object that has the method; an IEnumerator result runs as a coroutine.
        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb) continue;
                var m = Pick(Find(c.GetType(), name), value);
                if (m == null) continue;
                any = true;
                if (Invoke(c, m, value) is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            return any;
        }
    }
}
