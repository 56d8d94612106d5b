// Stand-in for NGUI's EventDelegate: a callback kept in a widget's event list and run when the event fires.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    public static EventDelegate Add(List<EventDelegate> list, Callback call)
    {
        EventDelegate d = new EventDelegate(call);
        list.Add(d);
        return d;
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
            if (d.callback != null) d.callback();
    }
}
