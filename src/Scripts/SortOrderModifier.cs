/*
 * Applies one sorting order to every renderer under this object, including inactive ones. It also
 * applies it to renderers registered through AddRenderer, which may lie elsewhere. The last order
 * set is kept so renderers added later get it too.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws an object's renderers, and those added to it later (effects), at one sorting order.
/// </summary>
public class SortOrderModifier : MonoBehaviour
{
    readonly List<Renderer> _AddedRenderers = new List<Renderer>();
    int _SortingOrder;

    public void SetSortingOrder(int sortingOrder)
    {
        _SortingOrder = sortingOrder;
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingOrder = sortingOrder;
        }
        // Added renderers are covered here as well as renderers among the children.
        foreach (Renderer renderer in _AddedRenderers)
        {
            renderer.sortingOrder = sortingOrder;
        }
    }

    public void AddRenderer(Renderer renderer)
    {
        if (!_AddedRenderers.Contains(renderer))
        {
            _AddedRenderers.Add(renderer);
        }
        // A renderer added before any SetSortingOrder call gets order 0.
        renderer.sortingOrder = _SortingOrder;
    }

    public void RemoveRenderer(Renderer renderer)
    {
        _AddedRenderers.Remove(renderer);
    }
}
