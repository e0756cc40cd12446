using System;
using UnityEngine;

namespace UnityExtensions
{
    public static class Vector3Extensions
    {
        /// <summary>
        /// The turn about the up axis from other to this direction, in degrees (-180 to 180).
        /// </summary>
        public static float AngleWith(this Vector3 direction, Vector3 other)
        {
            // Atan2(x, z) measures from +z toward +x: this (1,0,0) against other (0,0,1) gives 90.
            var angle = (float)(Math.Atan2(direction.x, direction.z) - Math.Atan2(other.x, other.z)) * Mathf.Rad2Deg;
            // Wraps into [-180, 180): 270 becomes -90.
            return Mathf.Repeat(angle + 180f, 360f) - 180f;
        }
    }
}
