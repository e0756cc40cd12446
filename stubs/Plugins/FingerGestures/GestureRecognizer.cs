// Stand-in for FingerGestures (not available for this build): recognizer and detector components keeping their settings, a screen raycaster, and a forwarder of gesture messages.
using UnityEngine;

public class GestureRecognizer : MonoBehaviour
{
    public bool UseSendMessage = true;
}

public class TapRecognizer : GestureRecognizer
{
    public float MaxDuration;
}

public class DragRecognizer : GestureRecognizer { }

public class LongPressRecognizer : GestureRecognizer
{
    public float Duration = 1f;
}

public class HoldPressRecognizer : GestureRecognizer
{
    public float Duration = 1f;
}

public class FingerEventDetector : MonoBehaviour
{
    public bool UseSendMessage = true;
}

public class FingerDownDetector : FingerEventDetector { }
public class FingerUpDetector : FingerEventDetector { }

/// <summary>
/// This stub never raycasts, so gestures get no Selection from it, unlike in FingerGestures.
/// </summary>
public class ScreenRaycaster : MonoBehaviour
{
    public LayerMask IgnoreLayerMask;
}

public class GestureForwardEvents : MonoBehaviour
{
    public GameObject target;
    public bool onFingerTap, onFingerDrag, onFingerLongPress, onFingerHoldPress;

    void Forward(bool enabled, string message, Gesture gesture)
    {
        if (enabled && target != null) target.transform.SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
    }

    void OnFingerTap(TapGesture gesture) { Forward(onFingerTap, "OnFingerTap", gesture); }
    void OnFingerDrag(DragGesture gesture) { Forward(onFingerDrag, "OnFingerDrag", gesture); }
    void OnFingerLongPress(LongPressGesture gesture) { Forward(onFingerLongPress, "OnFingerLongPress", gesture); }
    void OnFingerHoldPress(HoldPressGesture gesture) { Forward(onFingerHoldPress, "OnFingerHoldPress", gesture); }
}
