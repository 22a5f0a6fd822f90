using System;
using System.Collections.Generic;

/// <summary>
/// Named events: every listener registered under a name is called when the name is toggled.
/// </summary>
public class EventManager
{
    private Dictionary<string, Action> events = new Dictionary<string, Action>();

    public void RegisterEvent(string name, Action callback)
    {
        Action listeners;
        events.TryGetValue(name, out listeners);
        events[name] = listeners + callback;
    }

    public void ToggleEvent(string name)
    {
        Action listeners;
        if (events.TryGetValue(name, out listeners) && listeners != null)
        {
            listeners();
        }
    }
}
