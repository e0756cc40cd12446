// Stand-in for A* Pathfinding Project (not available for this build): no graphs; a path request is answered at once with the straight line from start to end.
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    /// <summary>
    /// Runs the callback at once, inside this call; the A* Pathfinding Project instead defers it
    /// until its pathfinding threads are paused.
    /// </summary>
    public static void RegisterSafeUpdate(Action callback) { callback(); }

    void Awake() { active = this; }

    void OnDestroy()
    {
        if (active == this) active = null;
    }

    public void Scan() { }
    public void UpdateGraphs(GraphUpdateObject ob) { }
    public void FlushGraphUpdates() { }
    public void FlushThreadSafeCallbacks() { }
}

public class Seeker : MonoBehaviour
{
    public OnPathDelegate pathCallback;
    Path path;

    public Path GetCurrentPath() { return path; }
    public bool IsDone() { return path == null || path.done; }

    /// <summary>
    /// pathCallback is called before this method returns; in the library the path is computed
    /// later, and the callback comes on a later frame.
    /// </summary>
    public Path StartPath(Vector3 start, Vector3 end)
    {
        path = new ABPath(start, end);
        path.done = true;
        if (pathCallback != null) pathCallback(path);
        return path;
    }
}

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        internal bool done;
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error { get; private set; }

        public void Error() { error = true; }
        public void Claim(object o) { }
        public void Release(object o) { }
    }

    public class ABPath : Path
    {
        public ABPath(Vector3 start, Vector3 end)
        {
            vectorPath.Add(start);
            vectorPath.Add(end);
        }
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool updatePhysics = true;
        public bool resetPenaltyOnPhysics = true;
        public bool modifyWalkability;
        public bool setWalkability;

        public GraphUpdateObject() { }
        public GraphUpdateObject(Bounds b) { bounds = b; }
    }
}
