using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

/** Very simple AI for use with the Seeker component.
 * Handles very basic pathfinding.
 * \n
 * The AI first requests a path when it is enabled (see #OnEnable). It will then try to recalculate the path at regular
 * intervals (see #repathRate field) and each frame picks the waypoint it should move towards (see #TargetPoint).
 * It does not move the character itself.
 */
[AddComponentMenu("Pathfinding/AI/AstarAIPath (generic)")]
[RequireComponent(typeof(Seeker))]
public class AstarAIPath : MonoBehaviour {
	
	/** How often to recalculate the path in seconds.
	 * A large recalculation repathRate is useful when using many agents and graph updates to avoid the pathfinding system to get swamped.
	 */
	public float repathRate = 0.5F;
	
	/** Use this to enable or disable AI searching for paths. It can be used to temporaily pause calculating paths for example for a turn based game (where it is the opponent's turn) */
	public bool canSearch = true;
		
	/** Use this to enable or disable movement during runtime. */
	public bool canMove = true;
	
	/** Distance to the current waypoint to switch to the next waypoint.
	 */
	public float pickNextWaypointDist = 2;
	
	/** Cached Seeker component */
	protected Seeker seeker;
	
	/** Cached Transform component */
	protected Transform tr;

	/** Current index in the path which is current target */
	protected int currentWaypointIndex = 0;
		
	/** When the last path request was submitted. */
	protected float lastRepath = -9999;
	
	/** True if the end of the path has been reached */
	protected bool targetReached = false;
	
	/** True if we can search for a new path */
	protected bool canSearchAgain = true;

	/** Time when the last path was returned */
	protected float lastFoundWaypointTime = -9999;

	/** Position of the last found waypoint relative to the character */
	protected Vector3 lastFoundWaypointPosition;
    
	/** True if the Start method has been executed.
	  * Used to test if # CHanges to enabled component was made from a Start call or from user code */
	private bool startHasRun = false;

    /** Target to search paths towards. */
    public Vector3 TargetPosition {
            get {
                return targetPosition;
            }
            set {
                targetPosition = value;
            }
        }

        /** Target position. */
        protected Vector3 targetPosition;
	
	protected void Awake () {
		//Cache some components
		seeker = GetComponent (typeof (Seeker)) as Seeker;
		// The feet position comes from the parent transform, so this component must sit on a
		// child. Without a parent, GetFeetPosition throws.
		tr = transform.parent;
	}
	
	protected void Start () {
		// Set before calling OnEnable so that the subscription and coroutine start, which OnEnable
		// skips until Start has run.
		startHasRun = true;
		OnEnable ();
	}
	
	/** Run at start and when reenabled.
	 * Starts RepeatTrySearchPath.
	 * 
	 * \see OnDisable
	 * \see RepeatTrySearchPath
	 */
	protected void OnEnable () {
		// A far-past time makes the first TrySearchPath request a path at once.
		lastRepath = -9999; 
		canSearchAgain = true;
		
		lastFoundWaypointPosition = GetFeetPosition();
		
		// Unity calls OnEnable before Start. Subscribing there as well as from Start would
		// register OnPathComplete twice.
		if (startHasRun) {
			//Make sure we receive callbacks when paths complete
			seeker.pathCallback += OnPathComplete;
		
			StartCoroutine (RepeatTrySearchPath ());
		}
	}
	
	/**Stops calculating paths
	 * \see OnEnable
	 */
	public void OnDisable () {
        // Abort calculation of path
        if (seeker != null && !seeker.IsDone()) seeker.GetCurrentPath().Error();
		
		//Stop receiving callbacks when paths complete
		seeker.pathCallback -= OnPathComplete;
		
		// This also stops RepeatTrySearchPath. OnEnable starts it again.
		StopAllCoroutines ();
	}
	
	protected IEnumerator RepeatTrySearchPath () {
		while (true) {
			float v = TrySearchPath ();
			// Waits a full repathRate after a request, otherwise only the time left until the next
			// request is due.
			yield return new WaitForSeconds (v);
		}
	}
	
	/** Tries to search for a path if AIPath.repathRate seconds have passed since the last one.
	 * \see SearchPath
	 */
	public float TrySearchPath () {
		// All three must hold. Clearing canSearch pauses requests while the coroutine keeps
		// polling.
		if (Time.time - lastRepath >= repathRate && canSearchAgain && canSearch) {
			SearchPath ();
			return repathRate;
		} else {
			// With repathRate 0.5 and the last request 0.2 s ago, this returns 0.3. When a search
			// is blocked with the time already elapsed, it returns 0 and the coroutine polls again
			// almost at once.
			float v = repathRate - (Time.time-lastRepath);
			return v < 0 ? 0 : v;
		}
	}
	
	/**Requests a path to the target.
	 * \see TrySearchPath
	 */
	public void SearchPath () {
		// A zero TargetPosition counts as no target, so no path is ever requested toward the world
		// origin.
		if (targetPosition == Vector3.zero) return;

        // Cancel any pending path requests (or paths before they are returned) to speed things up a little
        // Get the current path
        Path path = seeker.GetCurrentPath();

        if (path != null && !seeker.IsDone())
        {
            // No path actually has to be returned, since this object has stopped caring about 
            // the current path, simply claiming and releasing it is enough to cancel it.
            path.Error();
            path.Claim(this);
            path.Release(this);
        }

        lastRepath = Time.time;
        // Further requests stay blocked until OnPathComplete clears this flag.
        canSearchAgain = false;
		
		// This is where the path should start to search (ignoring some fancy stuff :P): The current position of this agent
		seeker.StartPath (GetFeetPosition(), targetPosition);
	}
	
	/**Called when a path has completed.
	 * \see Seeker::StartPath
	 */
	public void OnPathComplete (Path p) {
        // Cleared even for failed paths, so an error does not stop future requests.
        canSearchAgain = true;

        // Increase the reference count on the path.
        // This is used by other scripts
        // to inform the Pathfinding script that the
        // path should be recycled from the path pool when
        // other scripts are done with it.
        // see Pathfinding.Path.Release
        p.Claim(this);

        // Path couldn't be calculated
        if (p.error)
        {
            p.Release(this);
            return;
        }

        // Release the path
        p.Release(this);

		//Reset some variables
		currentWaypointIndex = 0;
		// Progress restarts on the new path. Update raises index 0 to 1.
		targetReached = false;
	}
	
	/**Returns feet position of this character.
	 * This is the position of the parent transform.
	 */
	public Vector3 GetFeetPosition () {
		return tr.position;
	}

    /**Updates which point to move towards.
	 * Handles waypoint picking.
	 */
	public void Update () {
		// While movement is off, TargetPoint keeps its last value.
		if (!canMove) { return; }
		
		Path p = seeker.GetCurrentPath ();
		
		//Nothing to do if there is no path
		if ( p == null || p.vectorPath == null || p.vectorPath.Count == 0) {
			return;
		}

        // List of points on the path
        List<Vector3> vPath = p.vectorPath;

        // Position of the character
        Vector3 currentPosition = GetFeetPosition ();

        // If we only have a single point in the path (should be an edge case)
        // then the current position is used as the start point
        if (vPath.Count == 1)
            vPath.Insert(0, currentPosition);

        // Clamp the current waypoint within the bounds of the path
        if (currentWaypointIndex >= vPath.Count)
            currentWaypointIndex = vPath.Count - 1;
        // Index 0 is the path start, so waypoint picking begins at 1. With two points, the target
        // is the end point.
        if (currentWaypointIndex <= 1)
            currentWaypointIndex = 1;

        // Advance to the next waypoint while the current one is close enough
        while (true) {
            // The last waypoint is never skipped by distance. The loop stops there however close
            // the character is.
            if (currentWaypointIndex < vPath.Count - 1) {
                // Height is ignored, so a waypoint above or below the character is still passed by
                // horizontal distance.
                float sqrDist = XZSqrMagnitude(vPath[currentWaypointIndex], currentPosition);
                // Squared values avoid a square root. With pickNextWaypointDist 2, a waypoint is
                // passed once its squared distance is under 4.
                if (sqrDist < pickNextWaypointDist*pickNextWaypointDist) {
                    currentWaypointIndex++;
                } else {
                    break;
                }
            } else {
                break;
            }
        }

        // Store the point which we are currently moving towards.
        targetPoint = vPath[currentWaypointIndex];
	}

    public Vector3 TargetPoint
        {
            get
            {
                return targetPoint;
            }
        }

    public Vector3 TargetDirection {
            get { return targetDirection; }
        }


    /** Squared magnitude in the XZ plane. Not exposed in Unity's Vector2, so here we have it as an extension method */
    protected float XZSqrMagnitude(Vector3 a, Vector3 b) {
        // For a (0,5,0) and b (3,0,4), this gives 9 + 16 = 25. The y values do not count.
        float dx = b.x-a.x;
        float dz = b.z-a.z;
        return dx*dx + dz*dz;
    }

    /** Target to move towards.
	 * This is the current point on the path.
	 */
	protected Vector3 targetPoint;

	/** Direction to move in. */
	protected Vector3 targetDirection;
}
