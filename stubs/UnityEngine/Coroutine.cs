// Stand-in for Unity's coroutines and yield instructions (Unity cannot be had here): run on the host's frame loop as Unity runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs each coroutine as a stack of enumerators: Start pushes the routine and advances it at
    /// once to its first wait, and a yielded enumerator is pushed and run inside it. In each phase
    /// of the host's frame, Run resumes those whose wait is met. A coroutine ends when its routine
    /// finishes or throws, or when its owner is destroyed or inactive.
    /// </summary>
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitUntil : YieldInstruction { internal readonly Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;

        internal void Stop() { done = true; owner.coroutines.Remove(this); Coroutines.all.Remove(this); }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal enum Phase { Fixed, Update, EndOfFrame }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { owner = owner, root = routine, methodName = name };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            owner.coroutines.Add(co);
            all.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.Stop(); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine c && c.done) continue;
                co.wait = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.wait)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= co.resumeAt - 1e-5f;
                case WaitUntil u: return phase == Phase.Update && u.predicate();
                case Coroutine c: return phase == Phase.Update && c.done;
                default: return phase == Phase.Update && Time.frameCount > co.yieldFrame;
            }
        }

        internal static void Run(Phase phase)
        {
            foreach (var co in all.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                if (Ready(co, phase)) Advance(co);
            }
        }
    }
}
