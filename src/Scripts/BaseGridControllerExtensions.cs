/*
 * Extension helpers for the colliders and renderers of grid objects. CreateFingerCollider adds a
 * centred trigger box for touch, and AddGestureForwardEvents attaches a GestureForwardEvents
 * component that sends finger gestures to a target. Other helpers enable or disable sets of
 * colliders and find child colliders by exact object name: "Collider" for pathfinding and "Touch"
 * for input. GetNonBlobRenderers returns mesh renderers whose objects are not named "Blob".
 * SetWalkability marks the area of a collider's bounds walkable or blocked on the active A* graph.
 */
using System.Linq;
using UnityEngine;
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using BrineTor.Controllers;
using DG.Tweening;

public static class BaseGridControllerExtensions 
{
    public static BoxCollider CreateFingerCollider(this GameObject gameObject, Vector3 size) {
        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.center = new Vector3(0.0f, 0.0f, 0.0f);
        boxCollider.size = size;
        boxCollider.isTrigger = true;
        
        return boxCollider;
    }
    
    /// <summary>
    /// With canDrag, drag, long press and hold press are enabled together; there is no separate
    /// switch for each.
    /// </summary>
    public static void AddGestureForwardEvents (this IEnumerable<Collider> colliders, GameObject target, bool canTap = true, bool canDrag = true) {
        
        foreach(Collider collider in colliders){
            collider.AddGestureForwardEvents(target, canTap, canDrag);
        }
    }
    
    /// <summary>
    /// Adds a new component on every call, so calling twice on one collider stacks two forwarders.
    /// A false flag leaves that option at the component's default rather than clearing it.
    /// </summary>
    public static void AddGestureForwardEvents (this Collider touchCollider, GameObject target, bool canTap = true, bool canDrag = true) {
        GestureForwardEvents gestureForwardEvents = touchCollider.gameObject.AddComponent<GestureForwardEvents>();
        gestureForwardEvents.target = target;
        if (canTap) {
            gestureForwardEvents.onFingerTap = true;
        }
        if (canDrag) {
            gestureForwardEvents.onFingerDrag = true;
            gestureForwardEvents.onFingerLongPress = true;
            gestureForwardEvents.onFingerHoldPress = true;
        }
    }

    public static void SetEnabled (this IEnumerable<Collider> colliders, bool enabled) {
        
        foreach(Collider collider in colliders){
            collider.SetEnabled(enabled);
        }
    }
    
    public static void SetEnabled (this Collider collider, bool enabled) {
        collider.enabled = enabled;
    }
    
    public static IEnumerable<Collider> GetPathFindingColliders (this GameObject gameObject) {
        // Matches the name of the GameObject that holds the component, case-sensitively. The
        // search covers the object itself and its children.
        return gameObject.GetComponentsByName<Collider>("Collider");
    }
    
    public static IEnumerable<Collider> GetPathFindingColliders (this Transform transform) {
        return transform.GetComponentsByName<Collider>("Collider");
    }
    
    public static IEnumerable<Collider> GetTouchColliders (this GameObject gameObject) {
        return gameObject.GetComponentsByName<Collider>("Touch");
    }
    
    public static IEnumerable<Collider> GetTouchColliders (this Transform transform) {
        return transform.GetComponentsByName<Collider>("Touch");
    }

    public static IEnumerable<MeshRenderer> GetNonBlobRenderers (this GameObject gameObject) {
        // For children named "Body" and "Blob", only the renderer on "Body" is returned.
        return gameObject.GetComponentsInChildren(typeof(MeshRenderer)).Where(x => x.name != "Blob").Cast<MeshRenderer>();
    }

    public static IEnumerable<MeshRenderer> GetNonBlobRenderers (this Transform transform) {
        return transform.GetComponentsInChildren(typeof(MeshRenderer)).Where(x => x.name != "Blob").Cast<MeshRenderer>();
    }
    
    private static IEnumerable<T> GetComponentsByName<T> (this GameObject gameObject, string name) where T : Component {
        
        return gameObject.GetComponentsInChildren(typeof(T)).Where(x => x.name == name).Cast<T>();
    }
    
    private static IEnumerable<T> GetComponentsByName<T> (this Transform transform, string name) where T : Component {
        
        return transform.GetComponentsInChildren(typeof(T)).Where(x => x.name == name).Cast<T>();
    }

    /// <summary>
    /// Only the walkability flag of graph nodes inside the collider's world-space bounds changes;
    /// physics is not rechecked and penalties are kept. The bounds box is axis-aligned, so a
    /// rotated collider affects a larger area than its shape. AstarPath.active must be set before
    /// this call.
    /// </summary>
    public static void SetWalkability (this Collider collider, bool isWalkable) {
        GraphUpdateObject guo = new GraphUpdateObject();
        guo.bounds = collider.bounds;
        guo.updatePhysics = false;
        guo.resetPenaltyOnPhysics = false;
        guo.modifyWalkability = true;
        guo.setWalkability = isWalkable;
        AstarPath.active.UpdateGraphs(guo);
    }
}
