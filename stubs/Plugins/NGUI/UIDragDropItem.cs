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

// A spring lands on its target on the next frame.
public abstract class Spring<T> : MonoBehaviour where T : Spring<T>
{
    public Vector3 target;

    public static T Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<T>();
        if (sp == null) sp = go.AddComponent<T>();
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

public class SpringPanel : Spring<SpringPanel> { }

public class SpringPosition : Spring<SpringPosition>
{
    public bool updateScrollView;
}

public class UITweener : MonoBehaviour { }
