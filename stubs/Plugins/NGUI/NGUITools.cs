// Stand-in for NGUI (not available for this build): NGUITools and the camera lookup, acting on the engine stand-in's objects.
using UnityEngine;

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static int RandomRange(int min, int max) { return Random.Range(min, max + 1); }

    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        var child = new GameObject(typeof(T).Name);
        child.layer = go.layer;
        child.transform.parent = go.transform;
        child.transform.localPosition = Vector3.zero;
        var widget = child.AddComponent<T>();
        widget.depth = 0;
        foreach (var w in go.GetComponentsInChildren<UIWidget>(true))
            if (w != widget && w.depth >= widget.depth) widget.depth = w.depth + 1;
        return widget;
    }

    /// <summary>
    /// Matches the camera's own object layer; NGUI instead picks a camera whose culling mask
    /// includes the layer.
    /// </summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (var cam in Object.FindObjectsOfType<Camera>())
            if (cam.gameObject.layer == layer) return cam;
        return null;
    }
}

public class UICamera : MonoBehaviour
{
    public static BetterList<UICamera> list = new BetterList<UICamera>();

    public bool useMouse = true;
    public bool useTouch = true;

    /// <summary>
    /// Same layer test on the camera's object, where NGUI tests the camera's culling mask.
    /// </summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        for (int i = 0; i < list.size; i++)
            if (list[i].gameObject.layer == layer) return list[i];
        return null;
    }

    public void AdjustPanelDepths()
    {
        int depth = 0;
        foreach (var panel in GetComponentsInChildren<UIPanel>()) panel.depth = depth++;
    }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }
}

public class BetterList<T>
{
    readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
    public int size { get { return items.Count; } }
    public T this[int i] { get { return items[i]; } }
    public void Add(T item) { items.Add(item); }
    public void Remove(T item) { items.Remove(item); }
}
