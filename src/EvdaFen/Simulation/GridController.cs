/*
 * Keeps an object on a grid owned by the GridSystem instance, moves it by single-finger drag, and
 * tracks whether its footprint overlaps occupied cells. The footprint is Size with x and z swapped
 * on odd quarter-turns of the Y rotation, and that rotated Scale feeds every grid query, snap and
 * occupancy call. A drag update raycasts onto the grid's layer, clamps, snaps through the grid
 * system, assigns Position and rechecks overlap. Register and Unregister mark or clear the
 * footprint's cells, and the Last* snapshot lets RestoreFromLastTransform return rotation and
 * position to the saved values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvdaFen.Simulation
{
    /// <summary>
    /// Runs Awake and Start in the editor too, so a placed object is clamped and snapped while
    /// editing.
    /// </summary>
    [ExecuteInEditMode]
    public class GridController : MonoBehaviour
    {
        /// <summary>
        /// The finger that started the current drag; updates carrying any other first finger are
        /// ignored.
        /// </summary>
        private Finger _draggingFinger;
    
        [SerializeField]
        protected GridSystem bcm;
        
        private Transform _cachedTransform;
    
        
        private bool _allowDragging;
    
        private bool _isIntersect;
     
        public int OccupiedType;
        
        /// <summary>
        /// Footprint at zero quarter-turns; read it through Scale, which accounts for rotation.
        /// </summary>
        public Vector3 Size;
        
        public int GridLayer;

        public bool ClampPosition;

        /// <summary>
        /// Snapshot taken by SaveLastTransform; RestoreFromLastTransform reads LastPosition and
        /// LastRotation.
        /// </summary>
        [System.NonSerialized]
        public Vector3 LastPosition;
        
        [System.NonSerialized]
        public Vector3 LastRotation;
        
        [System.NonSerialized]
        public Vector3 LastScale;

        private bool _isDragging = false;
    
        public event System.EventHandler IsIntersectChanged;
    
        public event System.EventHandler PositionChanged;
        public event System.EventHandler RotationChanged;
    
        public Transform CachedTransform
        {
            get 
            {
                if (_cachedTransform == null)
                {
                    _cachedTransform = transform;
                }
            
                return _cachedTransform;
            }
        }
    
        public bool AllowDragging
        {
            get
            {
                return _allowDragging;
            }
        
            set
            {
                _allowDragging = value;
            }
        }

        public bool IsIntersect
        {
            get
            {
                return _isIntersect;
            }
        
            set
            {
                // IsIntersectChanged fires only on an actual change, so repeated checks at one
                // spot stay silent.
                if (_isIntersect == value)
                {
                    return;
                }
            
                _isIntersect = value;
            
                if (IsIntersectChanged != null)
                {
                    IsIntersectChanged(this, System.EventArgs.Empty);
                }
            }
        }
    
        public virtual Vector3 Position
        {
            get 
            {
                return CachedTransform.position;
            }
        
            set 
            {
                // Unity's Vector3 equality is approximate, so a near-identical assignment neither
                // moves the object nor raises PositionChanged.
                if (CachedTransform.position == value)
                {
                    return;
                }
            
                CachedTransform.position = value;
                RaisePositionChanged();
            }
        }

        protected void RaisePositionChanged()
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, System.EventArgs.Empty);
            }
        }

        public virtual Vector3 Rotation
        {
            get 
            {
                return CachedTransform.localEulerAngles;
            }
        
            set 
            {
                if (CachedTransform.localEulerAngles == value)
                {
                    return;
                }
            
                CachedTransform.localEulerAngles = value;

                RaiseRotationChanged();
            }
        }

        protected void RaiseRotationChanged()
        {
            if (RotationChanged != null)
            {
                RotationChanged(this, System.EventArgs.Empty);
            }
        }

        public virtual Vector3 Scale
        {
            get
            {
                var rotateY = Rotation.y;
            
                return GetScale(rotateY);
            }
        }

        /// <summary>
        /// Example: with Size (2,1,3), rotateY 90 gives one turn (odd) and a result of (3,1,2);
        /// rotateY 180 gives two turns and keeps (2,1,3).
        /// </summary>
        public Vector3 GetScale(float rotateY)
        {
            var newScale = Vector3.zero;
            
            if (GetTurns(rotateY) % 2 == 0)
            {
                newScale = new Vector3(Size.x, Size.y, Size.z);
            }
            else
            {
                newScale = new Vector3(Size.z, Size.y, Size.x);
            }
            
            return newScale;
        }

        protected int GetTurns(float rotateY)
        {
            // Rounds to the nearest quarter-turn, so 80 becomes 1; Mathf.RoundToInt sends halves
            // to the even integer, so 45 becomes 0 and 135 becomes 2.
            return Mathf.RoundToInt(rotateY / 90f);
        }

        protected virtual void Awake()
        {
            bcm = GridSystem.Instance;
        }
    
        protected virtual void Start()
        {
            // Snaps first so the initial snapshot holds the grid-aligned position.
            Align();

            SaveLastTransform();
        }

        protected virtual void OnEnable()
        {
        }
    
        protected virtual void OnDisable()
        {
            // Clears the drag flag so a drag cut off by disabling does not stay marked as active.
            _isDragging = false;    
        }
    
        protected virtual void OnDestroy()
        {

        }

        private void OnFingerDrag(DragGesture gesture)
        {
            if(!enabled)
            {
                return;
            }

            if(gesture.Phase == ContinuousGesturePhase.Started)
            {
                // Only the Started phase captures the finger, and later updates compare against
                // it.
                _draggingFinger = gesture.Fingers[0];
            }
            else if(gesture.Phase == ContinuousGesturePhase.Updated)
            {
                // Casting to object forces a reference comparison, which bypasses any overloaded
                // equality on Finger.
                if((object)gesture.Fingers[0] != (object)_draggingFinger)
                {
                    return;
                }
                
                if(!AllowDragging)
                {
                    return;
                }
                
                if(!_isDragging)
                {
                    _isDragging = true;
                }

                var ray = Camera.main.ScreenPointToRay(_draggingFinger.Position);

                RaycastHit hit;

                var worldPos = Position;

                // The mask hits only the grid object's layer, so layer 8 gives mask 256; on a
                // miss, worldPos stays at the current Position.
                if(Physics.Raycast(ray, out hit, 1000f, (1 << bcm.gameObject.layer)))
                {
                    worldPos = hit.point;


                    // Keeps the object's own height instead of the hit surface's.
                    worldPos.y = Position.y;
                }

                // The order matters: clamp into the grid bounds first, then snap, then recheck
                // overlap at the new spot.
                worldPos = Clamp(worldPos);

                Position = Align(worldPos);

                CheckIntersect();
            }
            else if(gesture.Phase == ContinuousGesturePhase.Ended)
            {
                _isDragging = false;
            }
        }

        public Vector3[] GetSquare()
        {
            if (bcm != null)
            {

                List<Vector3> result = new List<Vector3>();

                foreach (var square in bcm.BreakUpObstacle(Position, Scale))
                {
                    // Adds 0.5 to each cell index so the point sits at the cell centre before
                    // conversion to world space.
                    var squarePos = bcm.Grid.GridToWorld(new Vector3(square[0] + 0.5f, 0, square[1] + 0.5f));

                    result.Add(squarePos);
                }

                // Returns null instead of an empty array when no grid system is set.
                return result.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Returns four points just outside the footprint at the middle of each side, in the order
        /// +x, -z, -x, +z, with y set to 0; e.g. Scale (2,1,4) at x=5, z=5 gives (6.5,0,5),
        /// (5,0,2.5), (3.5,0,5), (5,0,7.5).
        /// </summary>
        public Vector3[] GetSquareBorder()
        {
            if (bcm != null)
            {

                List<Vector3> result = new List<Vector3>();

                Vector3 obstacleScale = Scale;

                Vector3 frontRightPosition = new Vector3(Position.x, 0, Position.z) +
                                new Vector3(obstacleScale.x * 0.5f + 0.5f, 0, 0);

                Vector3 frontLeftPosition = new Vector3(Position.x, 0, Position.z) +
                                new Vector3(0, 0, -obstacleScale.z * 0.5f - 0.5f);

                Vector3 backRightPosition = new Vector3(Position.x, 0, Position.z) +
                                new Vector3(-obstacleScale.x * 0.5f - 0.5f, 0, 0);

                Vector3 backLeftPosition = new Vector3(Position.x, 0, Position.z) +
                                new Vector3(0, 0, obstacleScale.z * 0.5f + 0.5f);

                result.Add(frontRightPosition);
                result.Add(frontLeftPosition);
                result.Add(backRightPosition);
                result.Add(backLeftPosition);

                return result.ToArray();
            }

            return null;
        }

        protected virtual Vector3 Align(Vector3 targetPosition)
        {
            if (bcm != null)
            {
                // The grid system snaps using the current rotated footprint, so a rotation change
                // alters the snapped result.
                targetPosition = bcm.Align(targetPosition, Scale);
            }

            return targetPosition;
        }

        /// <summary>
        /// Example: with a grid Size.x of 10, x is held within 0.1 to 9.9; y is never touched, and
        /// nothing changes unless ClampPosition is set.
        /// </summary>
        private Vector3 Clamp(Vector3 targetPosition)
        {
            if (bcm != null)
            {
                if(ClampPosition)
                {
                    targetPosition.x = Mathf.Clamp(targetPosition.x, 0.1f, bcm.Size.x - 0.1f);
                    targetPosition.z = Mathf.Clamp(targetPosition.z, 0.1f, bcm.Size.z - 0.1f);
                }
            }

            return targetPosition;
        }

        //align the value after changing the scale value
        public void Align()
        {
            var clampedPosition = Clamp(Position);

            Position = Align(clampedPosition);
        }

        //检查是否相交
        public virtual bool CheckIntersect()
        {
            IsIntersect = bcm.IsOccupied(Position, Scale, GridLayer);
        
            return IsIntersect;
        }

        public virtual void Register()
        {
            // The snapshot is taken before aligning, so it holds the position as it was before
            // this snap.
            SaveLastTransform();

            Align();

            if(bcm != null)
            {
                // OccupiedType and GridLayer go to the grid with the cells, so unregistering needs
                // the same layer and type.
                bcm.SetOccupied(Position, Scale, GridLayer, true, OccupiedType);
            }
        }

        public virtual void Unregister()
        {
            // Snaps before clearing so the cells freed are computed from the aligned position and
            // current footprint.
            Align();

            if(bcm != null)
            {
                bcm.SetOccupied(Position, Scale, GridLayer, false, OccupiedType);
            }
        }

        public virtual void ShowOccupied()
        {
        }

        public virtual void HideOccupied()
        {
        }

        public void SaveLastTransform()
        {
            LastScale = Scale;
            LastPosition = Position;
            LastRotation = Rotation;
        }

        public void RestoreFromLastTransform()
        {
            // Rotation is restored before Position, so any PositionChanged handler already sees
            // the restored rotation and footprint.
            Rotation = LastRotation;
            Position = LastPosition;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            // Draws the rotated footprint as a flat yellow rectangle at the object's position.
            Gizmos.DrawWireCube(transform.position, new Vector3(Scale.x, 0, Scale.z));
        }
    }
}
