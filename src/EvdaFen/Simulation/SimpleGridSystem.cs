/*
 * Stores occupancy in a MaxX by MaxZ by MaxLayers boolean array created in Awake, and ignores
 * occupiedType.
 */
using UnityEngine;

namespace EvdaFen.Simulation
{
    public class SimpleGridSystem : GridSystem
    {
        public int MaxX;
        public int MaxZ;
    
        bool[,,] _occupiedMatrix;

        protected override void Awake()
        {
            // Runs first so the default layer list exists.
            base.Awake();
    
            if (_occupiedMatrix == null)
            {
                _occupiedMatrix = new bool[MaxX, MaxZ, MaxLayers];
            }
        }

        /// <summary>
        /// x must lie in 0 to MaxX-1, z in 0 to MaxZ-1 and layer in 0 to 15, or the array access
        /// throws IndexOutOfRangeException.
        /// </summary>
        public override bool IsOccupied(int x, int z, int layer)
        {
            return _occupiedMatrix[x, z, layer];
        }

        public override void SetOccupied(int x, int z, int layer, bool isOccupied, int occupiedType)
        {
            _occupiedMatrix[x, z, layer] = isOccupied;
        }

        public static new SimpleGridSystem Instance
        {
            get
            {
                // Null when the singleton is some other GridSystem.
                return GridSystem.Instance as SimpleGridSystem;
            }
        }
    }
}
