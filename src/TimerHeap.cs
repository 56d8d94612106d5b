using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Millisecond timers on real time (unaffected by Time.timeScale), fired by Tick() from
/// Main.Update on the main thread. AddTimer and DelTimer may be called from any thread, which is
/// how network callbacks hand work to the main thread. Id 0 is never given out, so callers use 0
/// for "no timer".
/// </summary>
public static class TimerHeap
{
    private class Timer
    {
        public uint id;
        public long due;
        public int interval;
        public Action callback;
    }

    private static Stopwatch clock = Stopwatch.StartNew();
    private static Dictionary<uint, Timer> timers = new Dictionary<uint, Timer>();
    // Ordered by due time, then by id, so timers due together fire in the order they were added.
    private static SortedSet<Timer> queue = new SortedSet<Timer>(Comparer<Timer>.Create((a, b) =>
        a.due != b.due ? a.due.CompareTo(b.due) : a.id.CompareTo(b.id)));
    private static uint lastId;

    /// <summary>
    /// Fires first after startMs, then every intervalMs; an interval of 0 fires once.
    /// </summary>
    public static uint AddTimer(uint startMs, int intervalMs, Action callback)
    {
        lock (timers)
        {
            do
            {
                lastId++;
            } while (lastId == 0 || timers.ContainsKey(lastId));
            Timer timer = new Timer { id = lastId, due = clock.ElapsedMilliseconds + startMs, interval = intervalMs, callback = callback };
            timers.Add(timer.id, timer);
            queue.Add(timer);
            return timer.id;
        }
    }

    /// <summary>
    /// Unknown or finished ids are ignored.
    /// </summary>
    public static void DelTimer(uint id)
    {
        lock (timers)
        {
            Timer timer;
            if (timers.TryGetValue(id, out timer))
            {
                timers.Remove(id);
                queue.Remove(timer);
            }
        }
    }

    /// <summary>
    /// Runs every timer that is due. A repeating timer that fell behind (e.g. while the app was
    /// paused) fires once for each interval missed. Each timer is rescheduled or removed before
    /// its callback runs, so a callback may add or delete timers, itself included.
    /// </summary>
    public static void Tick()
    {
        long now = clock.ElapsedMilliseconds;
        while (true)
        {
            Timer timer;
            lock (timers)
            {
                if (queue.Count == 0 || queue.Min.due > now)
                {
                    return;
                }
                timer = queue.Min;
                queue.Remove(timer);
                if (timer.interval > 0)
                {
                    timer.due += timer.interval;
                    queue.Add(timer);
                }
                else
                {
                    timers.Remove(timer.id);
                }
            }
            timer.callback();
        }
    }
}
