using System;
using System.Collections.Generic;

/// <summary>
/// Named events. Listeners run on the thread that triggers the event (the socket raises network
/// events from its own threads, so their listeners defer UI work through TimerHeap). An event name
/// keeps one argument type: adding a listener of another type throws.
/// </summary>
public static class EventDispatcher
{
    private static Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

    public static void AddEventListener(string eventType, Action handler)
    {
        AddListener(eventType, handler);
    }

    public static void AddEventListener<T>(string eventType, Action<T> handler)
    {
        AddListener(eventType, handler);
    }

    public static void RemoveEventListener(string eventType, Action handler)
    {
        lock (listeners)
        {
            Delegate old;
            if (listeners.TryGetValue(eventType, out old))
            {
                listeners[eventType] = Delegate.Remove(old, handler);
            }
        }
    }

    public static void TriggerEvent(string eventType)
    {
        Action handler = GetListener(eventType) as Action;
        if (handler != null)
        {
            handler();
        }
    }

    public static void TriggerEvent<T>(string eventType, T arg)
    {
        Action<T> handler = GetListener(eventType) as Action<T>;
        if (handler != null)
        {
            handler(arg);
        }
    }

    private static void AddListener(string eventType, Delegate handler)
    {
        lock (listeners)
        {
            Delegate old;
            listeners.TryGetValue(eventType, out old);
            listeners[eventType] = Delegate.Combine(old, handler);
        }
    }

    /// <summary>
    /// Read under the lock and invoked outside it, so a listener may add listeners.
    /// </summary>
    private static Delegate GetListener(string eventType)
    {
        lock (listeners)
        {
            Delegate handler;
            listeners.TryGetValue(eventType, out handler);
            return handler;
        }
    }
}
