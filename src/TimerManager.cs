/*
 * Keeps named timers in one static dictionary that every caller shares, and a key has at most one
 * timer. Awake empties it, so a new manager starts with none. Each Update subtracts the frame time
 * from every timer and fires those that have run out.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Named timers, run on the frames of the manager object.</summary>
public class TimerManager : MonoBehaviour
{
    public delegate void TimerManagerHandler(object args);

    class Timer
    {
        public float left;
        public float repeat;
        public TimerManagerHandler handler;
    }

    static readonly Dictionary<string, Timer> timers = new Dictionary<string, Timer>();

    void Awake()
    {
        timers.Clear();
    }

    /// <summary>Calls handler once after the delay. A key still pending keeps its timer.</summary>
    public static void AddDelayTimer(string key, float seconds, TimerManagerHandler handler)
    {
        if (!timers.ContainsKey(key))
            timers[key] = new Timer { left = seconds, handler = handler };
    }

    /// <summary>Calls handler every interval until Destroy(key).</summary>
    public static void AddTimerRepeat(string key, float seconds, TimerManagerHandler handler)
    {
        if (!timers.ContainsKey(key))
            timers[key] = new Timer { left = seconds, repeat = seconds, handler = handler };
    }

    public static void Destroy(string key)
    {
        timers.Remove(key);
    }

    void Update()
    {
        // The loop walks a copy, so handlers may add or destroy timers while it runs.
        foreach (var pair in timers.ToList())
        {
            Timer timer = pair.Value;
            // A timer that an earlier handler in this pass has removed or replaced is skipped.
            if (!timers.TryGetValue(pair.Key, out var current) || current != timer) continue;
            timer.left -= Time.deltaTime;
            if (timer.left > 0) continue;
            if (timer.repeat > 0)
                timer.left += timer.repeat;
            else
                timers.Remove(pair.Key);
            timer.handler(null);
        }
    }
}
