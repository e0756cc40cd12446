// Stand-in for NGUI (not available for this build): buttons, toggles, sliders and event listeners; a click is NGUI's OnClick message, called directly.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public GameObject tweenTarget;
    public bool isEnabled { get; set; } = true;

    public void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIToggle : MonoBehaviour
{
    public int group;
    public bool startsActive;
    bool isActive, started;

    public bool value
    {
        get { return started ? isActive : startsActive; }
        set
        {
            if (started) Set(value);
            else startsActive = value;
        }
    }

    void Start()
    {
        started = true;
        Set(startsActive);
    }

    public void Set(bool state)
    {
        isActive = state;
        if (!state || group == 0) return;
        foreach (var other in FindObjectsOfType<UIToggle>())
            if (other != this && other.group == group && other.isActive) other.Set(false);
    }
}

public class UIProgressBar : MonoBehaviour
{
    public UIWidget foregroundWidget;
    public float value { get; set; }
}

public class UISlider : UIProgressBar { }

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

    public VoidDelegate onSubmit, onClick, onDoubleClick, onDragStart, onDragEnd, onDragOver, onDragOut;
    public BoolDelegate onHover, onPress, onSelect, onTooltip;
    public FloatDelegate onScroll;
    public VectorDelegate onDrag;
    public ObjectDelegate onDrop;
    public KeyCodeDelegate onKey;

    public static UIEventListener Get(GameObject go)
    {
        var listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    /// <summary>
    /// Only the click message reaches a delegate here; NGUI's listener also has handlers for hover,
    /// press, drag, drop, key and the rest.
    /// </summary>
    public void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }
}

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    /// <summary>
    /// A callback already in the list is added again and then runs twice; NGUI's Add returns the
    /// existing entry instead.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        var d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToArray()) d.callback();
    }
}
