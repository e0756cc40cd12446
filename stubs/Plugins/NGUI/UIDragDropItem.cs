// Stand-in for NGUI (not available for this build): drag and drop, anchors, tweeners and springs (a spring lands on its target on the next frame).
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public void StopDragging(GameObject go) { }
}

public class UIDragDropRoot : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UIAnchor : MonoBehaviour { }

public class UIButtonScale : MonoBehaviour { }

public class SpringPanel : MonoBehaviour
{
    public Vector3 target;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        transform.localPosition = target;
        enabled = false;
    }
}

public class SpringPosition : MonoBehaviour
{
    public Vector3 target;
    public bool updateScrollView;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPosition>();
        if (sp == null) sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        transform.localPosition = target;
        enabled = false;
    }
}

public class UITweener : MonoBehaviour { }
