/*
 * Collects the descendants of a game object whose names begin with a prefix, including inactive
 * ones and excluding the object itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityExtensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The descendants whose name starts with the given name.
        /// </summary>
        public static GameObject[] FindChildren(this GameObject gameObject, string name)
        {
            var children = new List<GameObject>();
            // Passing true includes inactive objects; the result also holds the object's own
            // transform, which the next check skips.
            foreach (Transform child in gameObject.GetComponentsInChildren<Transform>(true))
            {
                // StartsWith here is case-sensitive and uses the current culture; an empty name
                // matches every descendant.
                if (child != gameObject.transform && child.name.StartsWith(name))
                {
                    children.Add(child.gameObject);
                }
            }
            return children.ToArray();
        }
    }
}
