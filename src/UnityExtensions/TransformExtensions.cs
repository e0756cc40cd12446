using System.Collections.Generic;
using UnityEngine;

namespace UnityExtensions
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Puts the transform and its descendants on the layer, leaving those on the excluded layers where they are.
        /// </summary>
        public static void SetLayer(this Transform transform, int layer, string[] excludeLayers)
        {
            var excluded = new List<int>();
            foreach (string layerName in excludeLayers)
            {
                // An unknown name gives -1, which no layer equals, so it excludes nothing.
                excluded.Add(LayerMask.NameToLayer(layerName));
            }
            // Includes this transform and inactive descendants.
            foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
            {
                if (!excluded.Contains(child.gameObject.layer))
                {
                    child.gameObject.layer = layer;
                }
            }
        }
    }
}
