// Stand-in for UnityEngine (the engine is not rebuilt): Input (no mouse, no touches, no keys), Physics (nothing is ever hit), Random and Resources (no assets).
using System;

namespace UnityEngine
{
    public enum KeyCode { }

    public static class Input
    {
        /// <summary>
        /// Always zero in this stub, while Unity gives the pointer's screen position.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
    }

    public static class Physics
    {
        /// <summary>
        /// Never hits here; Unity tests the scene's colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) { return min < max ? random.Next(min, max) : min; }
        public static int RandomRange(int min, int max) { return Range(min, max); }
    }

    public static class Resources
    {
        public static Object Load(string path) { return null; }
        public static T Load<T>(string path) where T : Object { return null; }
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
