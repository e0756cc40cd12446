/*
 * Keeps a registry of game objects and the info bubble each shows. Registering hooks the object's
 * NGUI press event once. Each press or release passes the stored text, time, sprite name and
 * offset to the resolved InteractEffect to show or hide the bubble.
 */
using System.Collections.Generic;
using Cirrious.CrossCore;
using UnityEngine;

/// <summary>
/// Shows an item's info bubble (text, craft time, icon) while its game object is pressed.
/// </summary>
public static class ItemInfoBehaviour
{
    public class BehaviourInfo
    {
        public string Text;
        public string Time;
        public string SpriteName;
        public Vector2 Offset;
        public bool IsFixedPosition;
    }

    /// <summary>
    /// Each Register call replaces an object's entry with a new BehaviourInfo.
    /// </summary>
    public static readonly Dictionary<GameObject, BehaviourInfo> BehaviourInfoDic = new Dictionary<GameObject, BehaviourInfo>();

    public static void Register(GameObject go, string text, string time, string spriteName, bool isFixedPosition = false)
    {
        Register(go, text, time, spriteName, Vector2.zero, isFixedPosition);
    }

    public static void Register(GameObject go, string text, string time, string spriteName, Vector2 offset, bool isFixedPosition = false)
    {
        // The handler is added only for an object not yet registered, so registering again updates
        // the info without adding a second handler.
        if (!BehaviourInfoDic.ContainsKey(go))
        {
            UIEventListener.Get(go).onPress += OnPress;
        }
        BehaviourInfoDic[go] = new BehaviourInfo
        {
            Text = text,
            Time = time,
            SpriteName = spriteName,
            Offset = offset,
            IsFixedPosition = isFixedPosition
        };
    }

    public static void Resign(GameObject go)
    {
        // A reference-null object returns early. An object Unity reports as destroyed still has
        // its entry removed, but only a live one gets its handler unhooked.
        if (ReferenceEquals(go, null) || !BehaviourInfoDic.Remove(go))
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
        BehaviourInfo info;
        // Objects that have been resigned are ignored.
        if (BehaviourInfoDic.TryGetValue(go, out info))
        {
            Mvx.Resolve<BrineTor.InteractEffect.InteractEffect>().ItemInfoEffect(go, info.Text, info.Time, info.SpriteName, isPressed, info.Offset);
        }
    }
}
