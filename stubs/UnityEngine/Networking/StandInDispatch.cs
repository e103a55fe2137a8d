// Stand-in for the Unity engine: not a Unity type. The stand-ins' own "later frame" queue: the
// matchmaker, UNet messages and the store post their callbacks here (from the frame loop's thread) and
// they run in the Update of a hidden object "[StandIn Dispatcher]" (kept across scenes) on a later
// frame than the one they were posted in, as the engine delivers its asynchronous answers.
// When EngineLoop.Reset destroyed the hidden object, the next Post makes a new one and drops what the
// old one still held (it belonged to the previous run).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class StandInDispatch
    {
        private static readonly List<KeyValuePair<int, Action>> s_Queue = new List<KeyValuePair<int, Action>>();
        private static StandInDispatcher s_Host;

        internal static void Post(Action action)
        {
            if (s_Host == null)
            {
                s_Queue.Clear();
                var go = new GameObject("[StandIn Dispatcher]");
                Object.DontDestroyOnLoad(go);
                s_Host = go.AddComponent<StandInDispatcher>();
            }
            s_Queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        internal static void Drain()
        {
            int now = Time.frameCount;
            var due = s_Queue.FindAll(p => p.Key < now);
            s_Queue.RemoveAll(p => p.Key < now);
            foreach (var p in due)
            {
                try { p.Value(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    internal sealed class StandInDispatcher : MonoBehaviour
    {
        private void Update() => StandInDispatch.Drain();
    }
}
