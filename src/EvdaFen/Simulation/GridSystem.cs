/*
 * Maps world-space footprints onto grid cells and sends occupancy reads and writes to per-cell
 * virtual methods, reached as a singleton. BreakUpObstacle turns a centre and a size into the
 * covered cell indices, and the position-based IsOccupied and SetOccupied overloads walk those
 * cells. In this class the per-cell IsOccupied returns false and SetOccupied does nothing, so a
 * subclass supplies the storage. It also snaps positions through GFRectGrid, tracks which layers
 * to display, and toggles a Vectrosity drawing of the grid that is built on first use in play
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;
using GridFramework.Vectors;
using Vectrosity;

namespace EvdaFen.Simulation
{
    public class GridSystem : MonoSingleton<GridSystem> 
    {
        /// <summary>
        /// SimpleGridSystem sizes its third matrix dimension with this, so layers 0 to 15 are valid
        /// there.
        /// </summary>
        public const int MaxLayers =  16;

        [SerializeField]
        public GFRectGrid Grid;

        /// <summary>
        /// GridController.Clamp uses X and Z as the world extent.
        /// </summary>
        public Vector3 Size;

        /// <summary>
        /// OnEnable raises values below 1 to 1.
        /// </summary>
        public float LineWidth = 1f;
        public Color LineColor = Color.green;

        bool _showOccupied;

        /// <summary>
        /// Awake sets this to a list holding only layer 0 when it is null or empty.
        /// </summary>
        List<int> _occupiedLayersToShow;

        public bool ShowOccupied
        {
            set
            {
                if(_showOccupied == value)
                {
                    return;
                }

                _showOccupied = value;

                SetShowOccupied(_showOccupied, _occupiedLayersToShow);
            }

            get
            {
                return _showOccupied;
            }
        }

        /// <summary>
        /// Skips duplicates. A null array adds nothing and does not refresh the display.
        /// </summary>
        public void AddOccupiedLayersToShow(params int[] layers)
        {
            if(layers != null)
            {
                foreach(int layer in layers)
                {
                    if(!_occupiedLayersToShow.Contains(layer))
                    {
                        _occupiedLayersToShow.Add(layer);
                    }
                }

                SetShowOccupied(_showOccupied, _occupiedLayersToShow);
            }
        }

        public void RemoveOccupiedLayersToShow(params int[] layers)
        {
            if(layers != null)
            {
                foreach(int layer in layers)
                {
                    _occupiedLayersToShow.Remove(layer);
                }

                SetShowOccupied(_showOccupied, _occupiedLayersToShow);
            }
        }

        /// <summary>
        /// Clears the list even when layers is null, and always refreshes.
        /// </summary>
        public void SetOccupiedLayersToShow(params int[] layers)
        {
            _occupiedLayersToShow.Clear();

            if(layers != null)
            {
                foreach(int layer in layers)
                {
                    if(!_occupiedLayersToShow.Contains(layer))
                    {
                        _occupiedLayersToShow.Add(layer);
                    }
                }
            }

            SetShowOccupied(_showOccupied, _occupiedLayersToShow);
        }

        bool _showLine;

        public bool ShowLine
        {
            set
            {
                if(_showLine == value)
                {
                    return;
                }

                _showLine = value;

                SetShowLine(_showLine);
            }

            get
            {
                return _showLine;
            }
        }

        VectorLine _gridLine;
        GameObject _gridLineObject;

        public Material LineMaterial;

        /// <summary>
        /// Rounds the scale to at least one cell per axis, offsets the centre by half the extent,
        /// and steps one unit per cell. Example: scale x 3 at x 5 gives points 4, 5 and 6; scale x
        /// 2 gives 4.5 and 5.5. The iterator is lazy, so it reruns on each enumeration, with z
        /// varying fastest.
        /// </summary>
        public IEnumerable<int[]> BreakUpObstacle(Vector3 position, Vector3 scale)
        {
            var obstacleScaleX = Mathf.Max(1, Mathf.RoundToInt(scale.x));
            var obstacleScaleZ = Mathf.Max(1, Mathf.RoundToInt(scale.z));

            Vector3 shift = new Vector3();

            shift.x = obstacleScaleX % 2 != 0 ? -(obstacleScaleX - 1) * 0.5f : -(obstacleScaleX) * 0.5f + 0.5f; 
            shift.z = obstacleScaleZ % 2 != 0 ? -(obstacleScaleZ - 1) * 0.5f : -(obstacleScaleZ) * 0.5f + 0.5f;

            Vector3 shiftedPosition = position + shift;

            for (int x = 0; x < obstacleScaleX; x++)
            {
                for (int z = 0; z < obstacleScaleZ; z++)
                {
                    Vector3 obstaclePosition = shiftedPosition + new Vector3(x, 0, z);

                    int[] square = GetSquare(obstaclePosition);

                    yield return square;
                }
            }
        }

        protected int[] GetSquare(Vector3 obstaclePosition)
        {
            // Subtracting 0.5 and rounding turns a box coordinate such as 3.5 into index 3.
            var obstacle = Grid.NearestBoxG(obstaclePosition);

            return new int[2]
            {
                Mathf.RoundToInt(obstacle.x - 0.5f),
                Mathf.RoundToInt(obstacle.z - 0.5f)
            };
        }

        public Vector3 Align(Vector3 position, Vector3 scale, BoolVector3 ignoreAxis)
        {
            return Grid.AlignVector3(position, scale, ignoreAxis);
        }

        public Vector3 Align(Vector3 position, Vector3 scale)
        {
            // The Y axis is ignored, so the height is kept.
            return Grid.AlignVector3(position, scale, new BoolVector3(false, true, false));
        }

        [System.Obsolete("Use IsOccupied instead")]
        public bool CalculateIntersect(Vector3 position, Vector3 scale)
        {
            return CalculateIntersect(position, scale, 0);
        }

        [System.Obsolete("Use IsOccupied instead")]
        public bool CalculateIntersect(Vector3 position, Vector3 scale, int layer)
        {
            return IsOccupied(position, scale, layer);
        }

        public bool IsOccupied(Vector3 position, Vector3 scale)
        {
            return IsOccupied(position, scale, 0);
        }

        /// <summary>
        /// Stops at the first occupied cell. At least one cell is always checked because each axis
        /// covers at least one.
        /// </summary>
        public bool IsOccupied(Vector3 position, Vector3 scale, int layer)
        {
            var squares = BreakUpObstacle(position, scale);

            foreach (var square in squares)
            {
                if (IsOccupied(square[0], square[1], layer))
                {
                    return true;
                }
            }

            return false;
        }

        public void SetOccupied(Vector3 position, Vector3 scale, bool isOccupied, int occupiedType = 0)
        {
            // Writes to layer 0.
            SetOccupied(position, scale, 0, isOccupied, occupiedType);
        }

        public void SetOccupied(Vector3 position, Vector3 scale, int layer, bool isOccupied, int occupiedType = 0)
        {
            var squares = BreakUpObstacle(position, scale);
            
            foreach (var square in squares)
            {
                SetOccupied(square[0], square[1], layer, isOccupied, occupiedType);
            }
        }

        public bool IsOccupied(int x, int z)
        {
            return IsOccupied(x, z, 0);
        }

        public void SetOccupied(int x, int z, bool isOccupied)
        {
            SetOccupied(x, z, 0, isOccupied, 0);
        }

        public void SetOccupied(int x, int z, int layer, bool isOccupied)
        {
            SetOccupied(x, z, layer, isOccupied, 0);
        }

        /// <summary>
        /// With no storage here, every cell reads as free.
        /// </summary>
        public virtual bool IsOccupied(int x, int z, int layer)
        {
            return false;
        }

        public virtual void SetOccupied(int x, int z, int layer, bool isOccupied, int occupiedType)
        {
        }

        protected virtual void SetShowOccupied(bool value, List<int> occupiedLayersToShow)
        {
        }

        /// <summary>
        /// Empty here and not called by this class.
        /// </summary>
        public virtual void BeginOccupiedBulkEdit()
        {
        }

        public virtual void EndOccupiedBulkEdit()
        {
        }

        void CreateLine()
        {
            // Checks _gridLineObject so the line is built once, using LineColor, LineMaterial,
            // LineWidth and the render range as they are at that moment.
            if(Grid != null && _gridLineObject == null)
            {
                _gridLine = new VectorLine("Grid Lines", Grid.GetVectrosityPoints(Grid.renderFrom, Grid.renderTo), LineColor, LineMaterial, LineWidth);
                _gridLine.Draw3D();

                _gridLineObject = _gridLine.vectorObject;
            }
        }

        void SetShowLine(bool value)
        {
            // Does nothing in edit mode, so no line is created there.
            if(Application.isPlaying)
            {
                CreateLine();

                if((object)_gridLine != null)
                {
                    _gridLine.active = value;
                }
            }
        }

        protected virtual void Awake()
        {
            if(_occupiedLayersToShow == null || _occupiedLayersToShow.Count == 0)
            {
                _occupiedLayersToShow = new List<int>();

                _occupiedLayersToShow.Add(0);
            }
        }

        protected virtual void Start()
        {
            
        }

        /// <summary>
        /// Hides the grid line and the occupied display on each enable.
        /// </summary>
        protected virtual void OnEnable()
        {
            if(LineWidth < 1)
            {
                LineWidth = 1;
            }

            SetShowLine(false);
            SetShowOccupied(false, _occupiedLayersToShow);
        }

        protected virtual void OnDisable()
        {
        }
    }
}
