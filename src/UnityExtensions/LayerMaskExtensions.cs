/*
 * Sets or clears the bits of named layers in a copy of a layer mask; the mask passed in stays
 * unchanged because LayerMask is a struct.
 */
using UnityEngine;

namespace UnityExtensions
{
    public static class LayerMaskExtensions
    {
        public static LayerMask AddToMask(this LayerMask mask, string[] layerNames)
        {
            int value = mask;
            foreach (string layerName in layerNames)
            {
                // Layer 8 gives 1 << 8 = 256, and OR-ing that into a mask of 1 gives 257.
                value |= 1 << LayerMask.NameToLayer(layerName);
            }
            return value;
        }

        public static LayerMask RemoveFromMask(this LayerMask mask, string[] layerNames)
        {
            int value = mask;
            foreach (string layerName in layerNames)
            {
                // For layer 8 this ANDs with ~256, clearing only that bit; a bit that is already
                // clear stays clear.
                value &= ~(1 << LayerMask.NameToLayer(layerName));
            }
            return value;
        }
    }
}
