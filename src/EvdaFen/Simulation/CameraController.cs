/*
 * An orbiting camera rig. Gesture handlers for twist, pinch, drag and two-finger drag write
 * "ideal" yaw, distance, position and pitch values. Each LateUpdate, LateUpdateParameters moves
 * the current values toward those ideals, either by lerping or snapping. The pose is then built
 * from pitch and yaw, pulled in front of any collider hit along the line back from the look-at
 * point, and written to every camera in Cameras. FlyTo and ZoomTo start animated moves that block
 * user input until the smoothed value arrives, then raise Panned or Zoomed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityExtensions;

namespace EvdaFen.Simulation
{
	/// <summary>
	/// Runs in the editor too, so LateUpdate positions the cameras while editing; the Distance
	/// setter checks Application.isPlaying before touching PanningSensitivity.
	/// </summary>
	[ExecuteInEditMode()]
	public class CameraController : MonoSingleton<CameraController> {

		#region Event publisher
		public delegate void OnPanningEventHandler(UnityEngine.Object sender, Vector3 move);
		/// <summary>
		/// Raised from LateUpdateParameters on each frame while _isPanning is set, with the move
		/// vector applied that frame before it is subtracted from IdealPosition.
		/// </summary>
		public event OnPanningEventHandler Panning;
		/// <summary>
		/// Raised when a smoothed pan gets within 0.01 units of IdealPosition (squared distance
		/// below 0.0001).
		/// </summary>
		public event EventHandler Panned;
	
		public delegate void OnZoomingEventHandler(UnityEngine.Object sender, float distance);
		public event OnZoomingEventHandler Zooming;
		/// <summary>
		/// Raised when a smoothed zoom gets within 0.01 of IdealDistance.
		/// </summary>
		public event EventHandler Zoomed;
	
		public delegate void OnPitchingEventHandler(UnityEngine.Object sender, float pitch);
		public event OnPitchingEventHandler Pitching;
	
		public delegate void OnYawingEventHandler(UnityEngine.Object sender, float yaw);
		public event OnYawingEventHandler Yawing;
	
		/// <summary>
		/// Fired from OnFingerTap only while AllowUserInput is true.
		/// </summary>
		public event Gesture.EventHandler Tap;
		#endregion Event publisher
	
		/// <summary>
		/// Current values applied to the cameras; SetInitialValues overwrites these defaults in
		/// Awake.
		/// </summary>
		private float _distance = 10.0f;
		private float _yaw = 45.0f;
		private float _pitch = 45.0f;
		/// <summary>
		/// Targets that the current values chase in LateUpdateParameters; setters on the matching
		/// properties clamp them.
		/// </summary>
		private float _idealDistance;
		private float _idealYaw;
		private float _idealPitch;
		private bool _isYawing;
		private bool _isPitching;
		private bool _isZooming;
		private bool _isPanning;
		private bool _isEdgePanning;
		/// <summary>
		/// Set to false when a drag starts and true when it ends, so after release the velocity
		/// decays by lerping toward zero instead of stopping at once.
		/// </summary>
		private bool _useLinearVelocity;
		private DragGesture _dragGesture;
		private GestureForwardEvents _gestureForwardEvent;
		private Vector3 _idealPosition = Vector3.zero;
		private Vector2 _linearVelocity = Vector2.zero;
		private float _nextDragTime;
	
		[SerializeField]
		private Vector3 _targetPosition;
		[SerializeField]
		private Vector3 _targetOffset = new Vector3(0.0f, 0.0f, 0.0f);
		[SerializeField]
		private Transform _target;
		/// <summary>
		/// When true and a Target is set, IdealYaw follows the target's heading plus _targetAngle,
		/// and twist gestures change TargetAngle instead of the ideal yaw.
		/// </summary>
		public bool UseTargetAngle = false;
		[SerializeField]
		private float _targetAngle;
	
		[SerializeField]
		private Vector3 _panningOffset;
	
		public bool AllowYawing = true;
		public float InitialYaw = 45.0f;
		public float MinYaw = -75.0f;
		public float MaxYaw = 75.0f;
		public float YawSensitivity = 45.0f;
		/// <summary>
		/// MinYaw and MaxYaw are only applied when this is true.
		/// </summary>
		public bool ClampYawAngle = false;
	
		[System.NonSerialized]
		public float LastYaw;
		[System.NonSerialized]
		public float LastPitch;
		/// <summary>
		/// Written by ZoomTo when animating and by SetLastDistance; read by RestoreDistance.
		/// </summary>
		[System.NonSerialized]
		public float LastDistance;
		public bool InvertPanningDirections;
		/// <summary>
		/// When true, each Distance assignment recomputes PanningSensitivity as world height per
		/// screen pixel at that distance.
		/// </summary>
		public bool AutoPanningSensitivity;
		/// <summary>
		/// Defaults to this transform in SetInitialValues; its right and forward axes turn the 2D
		/// pan velocity into a world-space move.
		/// </summary>
		public Transform PanningPlane;
		public bool SmoothPanning;
		[System.NonSerialized]
		public Vector3 LastPosition;
		public bool AllowEdgePanning = true;
		public bool AllowPanning = true;
		public float EdgePanningSensitivity = 5.0f;
		public float PanningSensitivity = 5.0f;
		public float SmoothPanningSpeed = 12.0f;
		/// <summary>
		/// Lerp rate used while a finger is dragging; DragDeceleration is used after release.
		/// </summary>
		public float DragAcceleration = 40.0f;
		public float DragDeceleration = 15.0f;
	
		public bool SmoothZooming;
		/// <summary>
		/// Cleared by animated FlyTo and ZoomTo and set again when the smoothed value arrives; all
		/// gesture handlers ignore input while it is false.
		/// </summary>
		public bool AllowUserInput = true;
		public float SmoothZoomingSpeed = 5.0f;
		public bool AllowZooming = true;
		public float InitialDistance = 10.0f;
		public float MinDistance = 5.0f;
		public float MaxDistance = 30.0f;
		public float ZoomSensitivity = 5.0f;
		public bool SmoothYawing = true;
		public float SmoothYawingSpeed = 10.0f;
	
		public bool SmoothPitching = true;
		public float SmoothPitchingSpeed = 10.0f;
		
	
		public bool AllowPitching = true;
		public bool ClampPitchAngle = true;
		public float InitialPitch = 45.0f;
		public float MinPitch = 20.0f;
		public float MaxPitch = 80.0f;
		public float PitchSensitivity = 45.0f;
	
		public BoxCollider MoveArea;
	
		[SerializeField]
		private GameObject _selection;
	
		public ScreenRaycaster Raycaster;
	
		public List<Camera> Cameras = new List<Camera>();
	
		/// <summary>
		/// A mask of zero skips the collision raycast in LateUpdate entirely.
		/// </summary>
		public LayerMask CollisionLayerMask;
	
		#region "Properties"
		public Vector3 TargetPosition
		{
			get
			{
				return _targetPosition;
			}
			set
			{
				// Every write is clamped into MoveArea, including the per-frame writes from
				// LateUpdateParameters.
				_targetPosition = ConstrainToMoveArea(value);
			}
		}
	
		public Vector3 TargetOffset
		{
			get
			{
				return _targetOffset;
			}
			set
			{
				_targetOffset = value;
			}
		}
	
		public Transform Target
		{
			get
			{
				return _target;
			}
			set
			{
				_target = value;
			}
		}
	
		public float TargetAngle
		{
			get
			{
				return _targetAngle;
			}
			set
			{
				_targetAngle = value;
			}
		}
	
	
		public Vector3 PanningOffset
		{
			get
			{
				return _panningOffset;
			}
			set
			{
				_panningOffset = value;
			}
		}
	
		public float Yaw
		{
			get
			{
				return _yaw;
			}
			private set
			{
				_yaw = value;
			}
		}
	
		public float IdealYaw
		{
			get
			{
				if (UseTargetAngle && _target != null)
				{
					// While this branch applies the setter still writes _idealYaw, but the getter
					// ignores it.
					float relativeYaw = _target.forward.AngleWith(Vector3.forward);
					return relativeYaw + _targetAngle;
				} else
				{
					return _idealYaw;
				}
			}
			set
			{
				// ClampAngle first wraps by one turn, so 370 becomes 10 before being clamped to
				// the yaw range.
				_idealYaw = ClampYawAngle ? ClampAngle(value, MinYaw, MaxYaw) : value;
			}
		}
	
		public bool IsYawing
		{
			get
			{
				return _isYawing;
			}
		}
	
		public float Pitch
		{
			get
			{
				return _pitch;
			}
			private set
			{
				_pitch = value;
			}
		}
	
		public float IdealPitch
		{
			get
			{
				return _idealPitch;
			}
			set
			{
				_idealPitch = ClampPitchAngle ? ClampAngle(value, MinPitch, MaxPitch) : value;
			}
		}
	
		public bool IsPitching
		{
			get
			{
				return _isPitching;
			}
		}
	
		public float Distance
		{
			get
			{
				return _distance;
			}
			private set
			{
				_distance = value;
				
				// Example: a 60° field of view at distance 10 gives a height of about 11.55, so on
				// a 1080-pixel screen the sensitivity becomes about 0.0107 world units per pixel.
				if (Application.isPlaying && AutoPanningSensitivity && Camera.main != null)
				{	
					// adjust panning sensitivity based on camera.main's frustum height at new distance
					PanningSensitivity = FrustumHeight(Camera.main.fieldOfView, _distance) / Camera.main.pixelHeight;
				}
			}
		}
	
		public float IdealDistance
		{
			get
			{
				return _idealDistance;
			}
			set
			{
				// With the defaults, 40 becomes 30 and 2 becomes 5.
				_idealDistance = Mathf.Clamp(value, MinDistance, MaxDistance);
			}
		}
	
		public bool IsZooming
		{
			get
			{
				return _isZooming;
			}
		}
	
		public void SetLastDistance(float distance)
		{
			LastDistance = distance;
		}
	
		public void RestoreDistance()
		{
			// Zero is treated as "nothing saved", so a restore before any save leaves the distance
			// unchanged.
			if (LastDistance != 0)
			{
				IdealDistance = LastDistance;
			}
		}
	
		public bool IsEdgePanning
		{
			get
			{
				return _isEdgePanning;
			}
		}
	
		public bool IsPanning
		{
			get
			{
				return _isPanning;
			}
		}
	
		public Vector3 IdealPosition
		{
			get
			{
				// A Target overrides the stored position; writes still go to _idealPosition but
				// are not read back while the target is set.
				if (_target != null)
				{
					return _target.position;
				} else
				{
					return _idealPosition;
				}
			}
			set
			{
				_idealPosition = value;
			}
		}
	
	
		/// The GameObject under the mouse cursor
		public GameObject Selection
		{
			get
			{
				return _selection;
			}
			set
			{
				_selection = value;
			}
		}
	
		public bool IsDragging
		{
			get
			{
				// True from a drag's Started phase until its Ended phase.
				return !(_dragGesture == null);
			}
		}
	#endregion
	
		/// Initialize values supplied at the controller
		public void SetInitialValues()
		{
			// The panning plane must exist before the Distance setter and LateUpdateParameters use
			// it.
			if (!PanningPlane)
			{
				PanningPlane = transform;
			}
			UpdatePanningPlane();
	
			// Initialize supplied value
			IdealDistance = InitialDistance;
			// Current values are copied from the clamped ideals so the camera starts at rest with
			// nothing to smooth.
			Distance = IdealDistance;
	
			IdealPitch = InitialPitch;
			Pitch = IdealPitch;
	
			IdealYaw = InitialYaw;
			Yaw = IdealYaw;
	
			// The camera starts centred on the serialized target position.
			IdealPosition = TargetPosition;
		}
	
		#region "Gesture Events"
		void OnFingerTwist(TwistGesture gesture)
		{
			if (AllowUserInput)
			{
				if (AllowYawing)
				{
					if (gesture.Phase == ContinuousGesturePhase.Started)
					{
						_isYawing = true;
					} else if (gesture.Phase == ContinuousGesturePhase.Updated)
					{
						if (_isYawing)
						{
							if (_target != null && UseTargetAngle)
							{
								// When the yaw follows a Target, the twist offsets the angle
								// relative to that target's heading.
								TargetAngle = TargetAngle + gesture.DeltaRotation.Centimeters() * YawSensitivity;
							} else
							{
								IdealYaw = IdealYaw + gesture.DeltaRotation.Centimeters() * YawSensitivity;
							}
						}
					} else
					{
						_isYawing = false;
					}
				}
			}
		}
	
		void OnFingerPinch(PinchGesture gesture)
		{
			if (AllowUserInput)
			{
				if (AllowZooming)
				{
					if (gesture.Phase == ContinuousGesturePhase.Started)
					{
						_isZooming = true;
					} else if (gesture.Phase == ContinuousGesturePhase.Updated)
					{
						if (_isZooming)
						{
							// Spreading the fingers (a positive delta) reduces distance, zooming
							// in; the setter keeps the result in range.
							IdealDistance = IdealDistance - gesture.Delta.Centimeters() * ZoomSensitivity;
							_nextDragTime = Time.time + 0.25f;
						}
					} else
					{
						_isZooming = false;
					}
				}
			}
		}
	
		void OnFingerDrag(DragGesture gesture)
		{
			if (AllowUserInput)
			{
				if (AllowPanning)
				{
					if (gesture.Phase == ContinuousGesturePhase.Started)
					{
						_dragGesture = gesture;
						// A drag that starts on an object whose GestureForwardEvents handles
						// finger drags leaves _isPanning false, so LateUpdateParameters treats it
						// as an object drag that can only edge-pan.
						if (_dragGesture.Selection != null)
						{
							_gestureForwardEvent = _dragGesture.Selection.GetComponent<GestureForwardEvents>();
							if (_gestureForwardEvent != null && _gestureForwardEvent.onFingerDrag)
							{
								_isPanning = false;
							} else
							{
								_isPanning = true;
							}
						} else {
							_isPanning = true;
						}
						_useLinearVelocity = false;
					} else if (gesture.Phase == ContinuousGesturePhase.Ended)
					{
						// Releasing switches to inertia; the last velocity then decays at
						// DragDeceleration.
						_dragGesture = null;
						_gestureForwardEvent = null;
						_isPanning = false;
						_useLinearVelocity = true;
					}
	
					if (Time.time < _nextDragTime)
					{
						return;
					}
				}
			}
		}
	
		void OnFingerTap(TapGesture gesture)
		{
			if (AllowUserInput)
			{
				if (Tap != null)
				{
					Tap (gesture);
				}
			}
		}
	
		void OnTwoFingerDrag(DragGesture gesture)
		{
			if (AllowUserInput)
			{
				if (AllowPitching)
				{
					_isPitching = gesture.Phase != ContinuousGesturePhase.Ended;
					// Applied on every phase, including Ended; dragging upward lowers the pitch.
					IdealPitch = IdealPitch - gesture.DeltaMove.y.Centimeters() * PitchSensitivity;
				}
			}
		}
		#endregion "Gesture Events"
		
		/// This function is called when the system checks if the finger should be
		/// considered for gestures. If this function returns false then that finger
		/// will be ignored from all gestures.
		protected virtual bool ShouldProcessTouch(int fingerIndex, Vector2 position)
		{
			// if any UI element is touched, we will NOT process the touch
			// UI cams list
			RaycastHit[] hits = new RaycastHit[UICamera.list.size];
			// One raycast per UI camera, limited to that camera's own layer; a missed ray leaves a
			// default hit whose collider is null.
			for (int i = 0; i < UICamera.list.size; i++)
			{
				Camera cam = UICamera.list[i].camera;
				Ray ray = cam.ScreenPointToRay(position);
				Physics.Raycast(ray, out hits[i], float.MaxValue, 1 << cam.gameObject.layer);
			}
			
			// Any UI hit rejects the touch; with no UI cameras the touch is always processed.
			bool shouldProcessTouch = true;
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].collider != null)
					shouldProcessTouch = false;
			}
			return shouldProcessTouch;
		}
	
		protected void Awake()
		{
			if (Raycaster == null)
			{
				Raycaster = GetComponentInChildren<ScreenRaycaster>();
			}
	
			// The filter is installed only if a FingerGestures instance exists at Awake.
			if (FingerGestures.Instance != null)
				FingerGestures.GlobalTouchFilter = ShouldProcessTouch;
			
			SetInitialValues();
		}
	
		/// <summary>
		/// Holds the intermediate results of the last LateUpdate so OnDrawGizmos can draw them.
		/// </summary>
		private CalculatedState _calculatedState = new CalculatedState();
	
		public CalculatedState CalculatedState
		{
			get
			{
				return _calculatedState;
			}
		}
	
		/// Camera here applies all camera collision and clipping calculations
		private void LateUpdate()
		{
			// Parameters are advanced first so this frame's pose uses the updated yaw, pitch,
			// distance and position.
			LateUpdateParameters();
			CalculatedState.currentTargetPosition = TargetPosition;
			CalculatedState.lookAtPosition = CalculatedState.currentTargetPosition + TargetOffset;
			
			// Calculate desired position
			CalculatedState.desiredDistance = Distance;
			CalculatedState.desiredRotation = Quaternion.Euler(Pitch, Yaw, 0);
			// Points from the look-at point back toward the camera.
			CalculatedState.desiredDirection = CalculatedState.desiredRotation * Vector3.back;
			CalculatedState.hasCollisionHit = false;
			// Check for collision
			if (CollisionLayerMask != 0)
			{
				// The ray is cast to IdealDistance, not the current Distance, and a hit is moved
				// 0.1 closer. Example: a hit at 6 with Distance 10 places the camera at 5.9. A hit
				// can only shorten the distance, never lengthen it.
				CalculatedState.hasCollisionHit = Physics.Raycast(CalculatedState.lookAtPosition, CalculatedState.desiredDirection, out CalculatedState.collisionHit, IdealDistance, CollisionLayerMask);
				if (CalculatedState.hasCollisionHit)
				{
					// Apply collision
					CalculatedState.hitDistance = (CalculatedState.collisionHit.distance - 0.1f);
					if (CalculatedState.hitDistance < CalculatedState.desiredDistance)
					{
						CalculatedState.desiredDistance = CalculatedState.hitDistance;
					}
				}
			}
			// Transform camera
			CalculatedState.cameraPosition = CalculatedState.lookAtPosition + CalculatedState.desiredDistance * CalculatedState.desiredDirection;
			// PanningOffset is in camera-local space and is added after the collision check, so
			// that check does not cover the offset.
			CalculatedState.desiredPosition = CalculatedState.cameraPosition + CalculatedState.desiredRotation * PanningOffset;
	
			for (int i = 0, count = Cameras.Count; i < count; i++)
			{
				// Every listed camera gets the same pose.
				Cameras[i].transform.rotation = CalculatedState.desiredRotation;
				Cameras[i].transform.position = CalculatedState.desiredPosition;
			}
		}
	
		private void LateUpdateParameters()
		{
			if (AllowPanning)
			{
				Vector2 newLinearVelocity = Vector2.zero;
				float dragDeceleration = DragDeceleration;
	
				// Handle pan
				if (IsDragging)
				{
					// An object under the cursor that is being dragged does not pan the camera
					// directly; it only edge-pans.
					if (Selection != null && !IsPanning)
					{
						if (_dragGesture.Selection != null)
						{
							_isEdgePanning = false;
							Vector3 p2 = Camera.main.ScreenToViewportPoint(new Vector3(_dragGesture.Position.x, _dragGesture
								.Position.y, 0));
							// Near a screen edge the camera pans toward that edge. Example:
							// viewport x of 0.9 gives an x velocity of -5 × 0.4 = -2 with the
							// default sensitivity.
							if (p2.x >= 0.8f || p2.x <= 0.2f || p2.y >= 0.8f || p2.y <= 0.2f)
							{
								newLinearVelocity = -1 * EdgePanningSensitivity * new Vector2(p2.x - 0.5f, p2.y - 0.5f);
								_isEdgePanning = true;
								_isPanning = false;
							}
						}
	
					} else
					{
						// Otherwise the velocity is the finger's movement this frame scaled to
						// world units.
						newLinearVelocity = PanningSensitivity * _dragGesture.DeltaMove;
						_isEdgePanning = false;
						_isPanning = true;
					}
					
					dragDeceleration = DragAcceleration;
				}
	
				if (_useLinearVelocity)
				{
					// The lerp factor is deltaTime times the rate. At 60 fps with a deceleration
					// of 15 it is 0.25, so the remaining velocity shrinks by about a quarter each
					// frame after release.
					_linearVelocity = Vector2.Lerp(_linearVelocity, newLinearVelocity, Time.deltaTime * dragDeceleration);
				} else
				{
					_linearVelocity = newLinearVelocity;
				}
	
				var linearVelocity = _linearVelocity;
				
				// The division binds only to the forward term, so vertical drags are stretched by
				// 1/sin(pitch). Example: at 30° pitch a vertical drag moves twice as far as at
				// 90°.
				Vector3 move = linearVelocity.x * PanningPlane.right +
					linearVelocity.y * PanningPlane.forward /
					Mathf.Sin(_pitch * Mathf.Deg2Rad);
	
				if (InvertPanningDirections)
				{
					move = -move;
				}
	
				// Subtracting makes the ground follow the finger; InvertPanningDirections above
				// flips this.
				IdealPosition -= move;
				IdealPosition = ConstrainToMoveArea(IdealPosition);
	
				if (SmoothPanning && SmoothPanningSpeed > 0)
				{
					TargetPosition = Vector3.Lerp(TargetPosition, IdealPosition, Time.deltaTime * SmoothPanningSpeed);
					float sqrMagnitude = (TargetPosition - IdealPosition).sqrMagnitude;
					if (sqrMagnitude < 0.0001f)
					{
						_isPanning = false;
						// Reaching the target turns SmoothPanning off, so after a FlyTo later pans
						// snap directly.
						SmoothPanning = false;
						AllowUserInput = true;
						if (Panned != null)
						{
							Panned(this, EventArgs.Empty);
						}
					}
				} else
				{
					TargetPosition = IdealPosition;
				}
	
				if (_isPanning && Panning != null)
				{
					Panning(this, move);
				}
			}
	
			if (AllowZooming)
			{
				// Handle zoom
				if (SmoothZooming && SmoothZoomingSpeed > 0)
				{
					// Going through the Distance setter each frame keeps AutoPanningSensitivity in
					// step with the zoom.
					Distance = Mathf.Lerp(Distance, IdealDistance, Time.deltaTime * SmoothZoomingSpeed);
	
					float z = Mathf.Abs(Distance - IdealDistance);
					if (z < 0.01f)
					{
						_isZooming = false;
						SmoothZooming = false;
						AllowUserInput = true;
						if (Zoomed != null)
						{
							Zoomed(this, EventArgs.Empty);
						}
					}
				} else
				{
					Distance = IdealDistance;
				}
	
				if (_isZooming && Zooming != null)
				{
					Zooming(this, IdealDistance);
				}
			}
	
			if (AllowYawing)
			{
				// Handle yaw
				if (SmoothYawing && SmoothYawingSpeed > 0)
				{
					// LerpAngle takes the shorter way around, so going from 350 to 10 passes
					// through 0.
					Yaw = Mathf.LerpAngle (Yaw, IdealYaw, Time.deltaTime * SmoothYawingSpeed);
				} else
				{
					Yaw = IdealYaw;
				}
				if (_isYawing && Yawing != null)
				{
					Yawing(this, IdealYaw);
				}
			}
	
			if (AllowPitching)
			{
				// The plane is updated from Camera.main's rotation before this frame's pitch is
				// applied. When that camera is in Cameras, the rotation is the one set by the
				// previous LateUpdate.
				UpdatePanningPlane();
				if (SmoothPitching && SmoothPitchingSpeed > 0)
				{
					Pitch = Mathf.LerpAngle(Pitch, IdealPitch, Time.deltaTime * SmoothPitchingSpeed);
				} else
				{
					Pitch = IdealPitch;
				}
	
				if (_isPitching && Pitching != null)
				{
					Pitching(this, IdealPitch);
				}
			}
		}
	
		private void UpdatePanningPlane()
		{
			// Tilts the plane about its local x axis by the opposite of the main camera's pitch.
			PanningPlane.localRotation = Quaternion.Euler(-1 * Camera.main.transform.localEulerAngles.x, 0, 0);
		}
	
		/// Projects the supplied vector to current panning plane
		/// This ensures that the vector is relative to panning plane space instead of world space
		public Vector3 ConstrainToPanningPlane(Vector3 p)
		{
			// Removes the component along the plane's up axis, leaving only in-plane movement.
			return Vector3.ProjectOnPlane(p, PanningPlane.up);
		}
	
		[Obsolete("Use FlyTo")]
		public void TeleportTo(Vector3 worldPos)
		{
			FlyTo(worldPos, false);
		}
	
		/// Performs a fly-to action, centered on the specified world position
		public void FlyTo(Vector3 worldPos, bool animate = true)
		{
			if (animate)
			{
				// The smoothed pan in LateUpdateParameters carries out the move and re-enables
				// input when it arrives.
				_isPanning = true;
				SmoothPanning = true;
				AllowUserInput = false;
				IdealPosition = worldPos;
			} else
			{
				SmoothPanning = false;
				// IdealPosition receives worldPos as given; only TargetPosition is clamped here,
				// and LateUpdateParameters clamps the ideal on the next frame when panning is
				// allowed.
				IdealPosition = TargetPosition = worldPos;
			}
		}
	
		public void ZoomTo(float distance, bool animate = true)
		{
			if (animate)
			{
				_isZooming = true;
				SmoothZooming = true;
				AllowUserInput = false;
				// Saved so RestoreDistance can return to the distance before this zoom.
				LastDistance = IdealDistance;
				IdealDistance = distance;
			} else
			{
				SmoothZooming = false;
				// IdealDistance is clamped by its setter but Distance takes the raw value until
				// the next LateUpdate snaps it to the clamped ideal.
				IdealDistance = Distance = distance;
			}
		}
	
		public Vector3 ConstrainToMoveArea(Vector3 p)
		{
			// The point and the box centre are rotated by the box's yaw, x and z are clamped to
			// the half extents, then the point is rotated back; y is not constrained. Example with
			// no rotation, centre at the origin and size 10 at scale 1: x is clamped to the range
			// -5 to 5.
			if ((MoveArea != null) && MoveArea.enabled)
			{
				var rotationDegree = MoveArea.transform.eulerAngles.y;
				p = Quaternion.AngleAxis(rotationDegree, Vector3.up) * p;
				
				var moveAreaRotationY = Quaternion.AngleAxis(rotationDegree, Vector3.up) * MoveArea.bounds.center;
				// Half extents in world units, from the collider's local size times the
				// transform's lossy scale.
				Vector3 b = Vector3.Scale(MoveArea.size, MoveArea.transform.lossyScale) * 0.5f;
				
				p.x = Mathf.Clamp(p.x, moveAreaRotationY.x - b.x, moveAreaRotationY.x + b.x);
				p.z = Mathf.Clamp(p.z, moveAreaRotationY.z - b.z, moveAreaRotationY.z + b.z);
	
				p = Quaternion.AngleAxis(-rotationDegree, Vector3.up) * p;
			}
			return p;
		}
	
		protected virtual void OnDrawGizmos()
		{
		
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(CalculatedState.currentTargetPosition, 0.1f);
	
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(CalculatedState.lookAtPosition, 0.1f);
	
			// The red line shows the full ideal distance; the green line shows where collision
			// actually placed the camera.
			Vector3 desiredPos = CalculatedState.lookAtPosition + IdealDistance * CalculatedState.desiredDirection;
			Gizmos.color = Color.red;
			Gizmos.DrawLine(CalculatedState.lookAtPosition, desiredPos);
	
			Gizmos.color = Color.green;
			Gizmos.DrawLine(CalculatedState.lookAtPosition, CalculatedState.cameraPosition);
			
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(CalculatedState.cameraPosition, CalculatedState.desiredPosition);
		}
	
		protected virtual void OnDrawGizmosSelected()
		{
		}
	
		/// Clamps given angle, inside specified limits 
		public static float ClampAngle(float angle, float min, float max)
		{
			// Only one turn is removed, so -400 becomes -40 before clamping.
			if (angle < -360)
			{
				angle += 360;
			}
			if (angle > 360)
			{
				angle -= 360;
			}
			return Mathf.Clamp(angle, min, max);
		}
	
		/// Calculate the height of the cameras view at the specified distance.
		public static float FrustumHeight(float fov, float distance)
		{
			const float degToRad = Mathf.PI/180;
			// Example: fov 60 and distance 10 give 2 × 10 × tan 30° ≈ 11.55.
			return 2.0f * distance * Mathf.Tan(fov * 0.5f * degToRad);
		}
	
		/// Calculate the distance to fit vertical FOV to height 
		public static float FrustumDistance(float fov, float height)
		{
			// Inverse of FrustumHeight: height 11.55 at fov 60 gives about 10.
			float distance = height *0.5f / Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
			return distance;
		}
	
		/// Calculate the FOV to fit height at distance
		public static float FrustumFOV(float height, float distance)
		{
			// Inverse for the angle: height 11.55 at distance 10 gives about 60°.
			float FOV = 2.0f * Mathf.Atan(height * 0.5f / distance) * Mathf.Rad2Deg;
			return FOV;
		}

	}
}
