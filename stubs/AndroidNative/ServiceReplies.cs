// Not a plugin API: the queue through which the stand-ins of the services that are not rebuilt (ads, Google Play sign-in, billing)
// answer on a later frame of the host's frame loop, as the real services answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class ServiceReplies
{
    static readonly List<(int frame, Action reply)> queue = new List<(int, Action)>();

    static ServiceReplies()
    {
        Host.OnLateStep(Run);
        Host.OnReset(queue.Clear);
    }

    internal static void Later(Action reply) => queue.Add((Time.frameCount, reply));

    static void Run()
    {
        var due = queue.FindAll(q => q.frame < Time.frameCount);
        queue.RemoveAll(q => q.frame < Time.frameCount);
        foreach (var q in due)
        {
            try { q.reply(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
