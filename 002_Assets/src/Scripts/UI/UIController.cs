/*
 * Central panel manager. Panels are registered by name, a stack records navigation order, and a
 * separate list records which panels are currently shown. PushAndActivePanel pushes a name,
 * optionally hides every shown panel, then shows the new one. PopAndInactivePanel accepts only the
 * top of the stack, pops it and hides it. Generic overloads use the type name, which matches the
 * default registration name. It also owns an EventManager for string-keyed UI events and exposes
 * the last awakened instance through Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Panels assigned in the inspector; InitUIPanel skips null slots.
    /// </summary>
    public GameUI[] panels;
    /// <summary>
    /// every Panel register its name here.
    /// </summary>
    private Dictionary<string, GameUI> panelDict = new Dictionary<string, GameUI>();
    /// <summary>
    /// Record current active ui name.
    /// </summary>
    private Stack<string> panelStack = new Stack<string>();

    /// <summary>
    /// Record the panel that is poped but not be closed for some reason.
    /// </summary>
    private List<string> activePanel = new List<string>();

    public EventManager uiEvent = new EventManager();

    public AudioClip buyAudio;

    public static UIController Instance
    {
        get;
        set;
    }

    private void Awake()
    {
        // Instance is set in Awake, so code reading it before this object awakes gets null.
        Instance = this;
    }

    public void InitUIPanel()
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] != null)
                RegisterPanel(panels[i]);
        }
    }

    public void RegisterPanel(GameUI script, string name = null)
    {
        // Without an explicit name, the class name is the key, so a NeedMoreCoinBox registers as
        // "NeedMoreCoinBox". Dictionary.Add throws on a duplicate key, so each name can be
        // registered only once.
        if (string.IsNullOrEmpty(name))
            name = script.GetType().Name;
        Debug.Log(name);
        panelDict.Add(name, script);
        // InitUI runs after the panel is in the dictionary, so a panel's InitUI can already
        // register child panels through this controller.
        script.InitUI();
    }

    public void PrintPanelStack()
    {
        string str = "= ";
        foreach (string name in panelStack)
        {
            str += " >> " + name;
        }
        Debug.Log(str);
    }

    /// <summary>
    /// Shows a registered panel and records it as active without touching the stack. Logs an error
    /// and returns null for an unknown name.
    /// </summary>
    private GameUI _ActivePanel(string name)
    {
        GameUI script = null;
        if (panelDict.TryGetValue(name, out script))
        {
            script.ShowPanel();
            // A name shown twice is listed twice, and List.Remove in _InactivePanel removes only
            // one occurrence.
            activePanel.Add(name);
            return script;
        }
        else
        {
            Debug.LogError(string.Format("Panel {0} not found.", name));
        }
        return null;
    }

    private void _InactivePanel(string name)
    {
        // An empty name, which GetCurrentPanel returns for an empty stack, is ignored.
        if (name.Length <= 0)
            return;
        GameUI script = null;
        if (panelDict.TryGetValue(name, out script))
        {
            script.HidePanel();
            activePanel.Remove(name);
        }
        else
        {
            Debug.LogError(string.Format("Panel {0} not found.", name));
        }
    }

    //pop the current panel and hide it.
    public bool PopAndInactivePanel(string name = null)
    {
        // With no name, the top panel is popped. With a name, it must equal the top; otherwise
        // nothing changes, a stack error is logged and false is returned, as when the top is
        // "RateBox" and the call asks for "GiftGetBox".
        string current = GetCurrentPanel();
        if (string.IsNullOrEmpty(name))
            name = current;
        if (string.IsNullOrEmpty(name))
            return false;
        if (name.Equals(current))
        {
            PopPanel();
            // The stack is already popped when HidePanel runs.
            _InactivePanel(name);
            return true;
        }
        else
        {
            Debug.LogError(string.Format("UI Stack Error! [{0}] != [{1}]", name, GetCurrentPanel()));
            return false;
        }
    }

    public bool PopAndInactivePanel<T>(string name = null) where T : GameUI
    {
        if (string.IsNullOrEmpty(name))
            name = typeof(T).Name;
        return PopAndInactivePanel(name);
    }
    /// <summary>
    /// only pop and hide panels in stack, do not active new panel.
    /// </summary>
    /// <param name="panel"></param>
    public void PopPanelTo(string panel, bool popThis = true, bool hideAll = true)
    {
        // This check ensures the loop below finds the panel before the stack empties, since Peek
        // on an empty Stack throws.
        if (!panelStack.Contains(panel))
        {
            Debug.LogError("Panel Not Found In UI Stack");
            return;
        }
        // Panels popped here are not hidden one by one; hideAll hides every shown panel afterwards
        // instead.
        while (!panelStack.Peek().Equals(panel))
        {
            PopPanel();
        }
        if (popThis)
            PopPanel();

        if (hideAll)
            InactiveAllPanel();
    }

    public void PopPanelTo<T>(bool popThis = true, bool hideAll = true) where T : GameUI
    {
        PopPanelTo(typeof(T).Name, popThis, hideAll);
    }

    public void InactiveAllPanel()
    {
        // Hides every shown panel, including ones no longer on the stack, then clears the list;
        // the stack is untouched.
        for (int i = 0; i < activePanel.Count; i++)
        {
            string name = activePanel[i];
            GameUI script = null;
            if (panelDict.TryGetValue(name, out script))
            {
                script.HidePanel();
            }
            else
            {
                Debug.LogError(string.Format("Panel {0} not found.", name));
            }
        }
        activePanel.Clear();
    }

    public GameUI GetUIScript(string panel)
    {
        GameUI script = null;
        if (panelDict.TryGetValue(panel, out script))
        {
            return script;
        }
        else
        {
            Debug.LogError(string.Format("Panel {0} not found.", panel));
        }
        return null;
    }

    public T GetUIScript<T>(string name = null) where T : GameUI
    {
        if (string.IsNullOrEmpty(name))
            name = typeof(T).Name;
        // The as cast yields null if the registered panel is not of type T.
        return GetUIScript(name) as T;
    }

    public string GetCurrentPanel()
    {
        // An empty stack yields an empty string, not null.
        if (panelStack.Count <= 0)
            return string.Empty;
        return panelStack.Peek();
    }

    public int PanelStackCount()
    {
        return panelStack.Count;
    }

    public void PushPanel(string panel)
    {
        if (string.IsNullOrEmpty(panel))
            return;
        panelStack.Push(panel);
    }

    public void PushPanel<T>() where T : GameUI
    {
        panelStack.Push(typeof(T).Name);
    }

    public string PopPanel()
    {
        if (panelStack.Count > 0)
            return panelStack.Pop();
        return null;
    }

    public GameUI PushAndActivePanel(string panel, bool hideOthers = true)
    {
        if (string.IsNullOrEmpty(panel))
            return null;
        // The name is pushed before the other panels are hidden, and the new panel is shown last
        // so InactiveAllPanel cannot hide it.
        PushPanel(panel);
        if (hideOthers)
            InactiveAllPanel();
        return _ActivePanel(panel);
    }

    public T PushAndActivePanel<T>(bool hideOthers = true) where T : GameUI
    {
        return PushAndActivePanel(typeof(T).Name, hideOthers) as T;
    }
    ///deprecated
    public GameUI ActiveCurrentPanel(bool hideOthers = true)
    {
        // Reshows the panel at the top of the stack without pushing anything.
        if (hideOthers)
            InactiveAllPanel();
        string panel = GetCurrentPanel();
        if (panel.Length <= 0)
            return null;
        return _ActivePanel(panel);
    }
    /// <summary>
    /// Register a global function that all panels can do after it do some things.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="callback"></param>
    public void RegisterEvent(string key, System.Action callback)
    {
        uiEvent.RegisterEvent(key, callback);
    }

    public void ToggleEvent(string key)
    {
        uiEvent.ToggleEvent(key);
    }
}
