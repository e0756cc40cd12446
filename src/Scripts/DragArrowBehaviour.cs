/*
 * Keeps a registry of draggable objects, each with its arrow offset. Registering hooks the
 * object's NGUI press event once. Each press or release asks the resolved InteractEffect to show
 * or hide the drag arrow at that offset. Resign drops the entry and unhooks the handler.
 */
using System.Collections.Generic;
using Cirrious.CrossCore;
using UnityEngine;

/// <summary>
/// Shows the drag arrow over a game object that can be dragged, while it is pressed.
/// </summary>
public static class DragArrowBehaviour
{
    static readonly Dictionary<GameObject, Vector2> _Offsets = new Dictionary<GameObject, Vector2>();

    public static void Register(GameObject go)
    {
        Register(go, Vector2.zero);
    }

    public static void Register(GameObject go, Vector2 offset)
    {
        // The handler is added only on first registration, so registering again just updates the
        // offset and presses are not handled twice.
        if (!_Offsets.ContainsKey(go))
        {
            UIEventListener.Get(go).onPress += OnPress;
        }
        _Offsets[go] = offset;
    }

    public static void Resign(GameObject go)
    {
        // An object Unity reports as destroyed still has its entry removed; only a live one is
        // unhooked.
        if (ReferenceEquals(go, null) || !_Offsets.Remove(go))
        {
            return;
        }
        if (go != null)
        {
            UIEventListener.Get(go).onPress -= OnPress;
        }
    }

    static void OnPress(GameObject go, bool isPressed)
    {
        Vector2 offset;
        if (_Offsets.TryGetValue(go, out offset))
        {
            Mvx.Resolve<BrineTor.InteractEffect.InteractEffect>().UIDragArrowEffect(go, isPressed, offset);
        }
    }
}
