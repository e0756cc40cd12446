// Stand-in for FingerGestures (not available for this build): the gesture types, recognizers and events; there are no touches headless, so no gesture is recognized and no event fires.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    public static FingerGestures Instance { get; private set; }
    public static GlobalTouchFilterDelegate GlobalTouchFilter;
    public static event Gesture.EventHandler OnGestureEvent;

    void Awake() { Instance = this; }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }
}

public static class FingerGesturesExtensions
{
    const float ScreenDpi = 160f;

    /// <summary>
    /// This stub always converts at a fixed 160 DPI, so 160 pixels give 2.54 on any screen;
    /// FingerGestures uses the screen's DPI.
    /// </summary>
    public static float Centimeters(this float pixels) { return pixels * 2.54f / ScreenDpi; }
}

public class Finger
{
    public Vector2 Position { get; internal set; }
}

public enum GestureRecognitionState { Ready, Started, InProgress, Failed, Ended }
public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class Gesture
{
    public delegate void EventHandler(Gesture gesture);

    public GameObject Selection { get; set; }
    public GestureRecognitionState State { get; internal set; }
    public GestureRecognizer Recognizer { get; internal set; }
    public IList<Finger> Fingers { get; internal set; } = new Finger[0];
    public Vector2 Position { get; internal set; }
    public float ElapsedTime { get; internal set; }
}

public class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; internal set; }
}

public class TapGesture : Gesture { }
public class LongPressGesture : Gesture { }
public class HoldPressGesture : ContinuousGesture { }

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; internal set; }
}

public class PinchGesture : ContinuousGesture
{
    public float Delta { get; internal set; }
}

public class TwistGesture : ContinuousGesture
{
    public float DeltaRotation { get; internal set; }
}
