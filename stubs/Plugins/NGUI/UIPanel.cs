// Stand-in for NGUI (not available for this build): panels, scroll views and the grid, which keep their values and lay out their children.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public float alpha { get; set; } = 1f;
    public int depth { get; set; }
    public Vector4 baseClipRegion { get; set; }
    public Vector2 clipOffset { get; set; }
    public float width { get { return baseClipRegion.z; } }
    public float height { get { return baseClipRegion.w; } }

    public void SetRect(float x, float y, float width, float height) { baseClipRegion = new Vector4(x, y, width, height); }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragStarted;
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    /// <summary>
    /// Both do nothing here; NGUI moves the panel's contents back to the start or by the scroll
    /// amount.
    /// </summary>
    public void ResetPosition() { }
    public void Scroll(float delta) { }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly;
    public bool hideInactive = true;
    public bool repositionNow;

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        return list;
    }

    void Start() { Reposition(); }

    void Update()
    {
        if (repositionNow) Reposition();
    }

    /// <summary>
    /// Children jump to their cells even with animateSmoothly set; NGUI eases them there.
    /// </summary>
    public void Reposition()
    {
        repositionNow = false;
        int x = 0, y = 0;
        foreach (var t in GetChildList())
        {
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z)
                : new Vector3(cellWidth * y, -cellHeight * x, t.localPosition.z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
