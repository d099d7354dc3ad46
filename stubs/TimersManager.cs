// Stand-in for the timer library (Timers.TimersManager). Timers advance with the frames'
// deltaTime, a paused one does not, and one whose owner is destroyed is dropped.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Timers
{
    public static class TimersManager
    {
        private class Timer
        {
            public Object Owner;
            public float Interval;
            public UnityAction Action;
            public bool Loop;
            public bool Paused;
            public float Elapsed;
        }

        private static readonly List<Timer> _timers = new List<Timer>();

        public static void SetTimer(Object owner, float seconds, UnityAction action) => Add(owner, seconds, action, false);

        public static void SetLoopableTimer(Object owner, float seconds, UnityAction action) => Add(owner, seconds, action, true);

        public static void SetPaused(UnityAction action, bool paused)
        {
            foreach (var timer in _timers.Where(t => t.Action == action)) timer.Paused = paused;
        }

        public static void ClearTimer(UnityAction action) => _timers.RemoveAll(t => t.Action == action);

        private static void Add(Object owner, float seconds, UnityAction action, bool loop)
        {
            _timers.Add(new Timer { Owner = owner, Interval = seconds, Action = action, Loop = loop });
        }

        internal static void Clear() => _timers.Clear();

        internal static void Tick(float deltaTime)
        {
            _timers.RemoveAll(t => t.Owner == null);
            foreach (var timer in _timers.Where(t => !t.Paused).ToList())
            {
                timer.Elapsed += deltaTime;
                // A little slack, so that fifty frames of 0.02 s make one second.
                while (timer.Elapsed >= timer.Interval - 1e-4f && _timers.Contains(timer) && !timer.Paused)
                {
                    timer.Elapsed -= timer.Interval;
                    if (!timer.Loop) _timers.Remove(timer);
                    timer.Action();
                }
            }
        }
    }
}
