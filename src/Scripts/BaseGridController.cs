/*
 * Shows placement feedback while a grid object is being moved. ShowOccupied spawns a 1x1 plane for
 * each covered cell and an arrow for each border point from the "SpawnPool (MovePlane)" pool.
 * UpdateMovePlane moves them with the object, and CheckIntersect colours each plane by the grid
 * occupancy checks. HideOccupied returns them all to the pool. Because of ExecuteInEditMode, this
 * also runs in the editor.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using EvdaFen;
using EvdaFen.Simulation;
using PathologicalGames;

[ExecuteInEditMode]
public class BaseGridController : BasicGridController {
    // Highlighting System 
    private SpawnPool _movePlaneSpawnPool;
    private List<GameObject> _movePlanes = new List<GameObject>();
    private List<GameObject> _moveArrows = new List<GameObject>();

    /// <summary>
    /// Rotates Position 45 degrees about the up axis, so a position of (1,0,0) becomes about
    /// (0.707,0,-0.707).
    /// </summary>
    public Vector3 IsoPosition {
        get {
            Quaternion quat = Quaternion.AngleAxis(45, Vector3.up);
            return quat * Position;
        }
    }

    protected override void Awake () {
        base.Awake();
        // The pool is optional at Awake. If it is missing, the field stays null and ShowOccupied
        // or HideOccupied will throw a NullReferenceException.
        if(PoolManager.Pools.ContainsKey("SpawnPool (MovePlane)")) {
            _movePlaneSpawnPool = PoolManager.Pools["SpawnPool (MovePlane)"];
        }
    }

    public override void ShowOccupied () {
        foreach (Vector3 point in GetSquare()) {
            GameObject newMovePlaneGo = _movePlaneSpawnPool.Spawn("MovePlane1x1", transform).gameObject;
            newMovePlaneGo.transform.position = point;
            
            _movePlanes.Add(newMovePlaneGo);
        }

        int counter = 0;
        foreach (Vector3 point in GetSquareBorder()) {
            GameObject newMoveArrowGo = _movePlaneSpawnPool.Spawn("MoveArrow", transform).gameObject;
            newMoveArrowGo.transform.position = point;
            // The arrow's heading is 90 degrees times its index, so the first four border points
            // face 0, 90, 180 and 270 degrees.
            newMoveArrowGo.transform.eulerAngles = new Vector3(0, 90 * counter, 0);
            
            _moveArrows.Add(newMoveArrowGo);

            counter += 1;
        }
    }
    
    /// <summary>
    /// Moves the existing planes and arrows by index, so ShowOccupied must run first with the same
    /// square size. Extra points from GetSquare or GetSquareBorder would index past the lists and
    /// throw.
    /// </summary>
    public void UpdateMovePlane () {
        int counter = 0;
        foreach (Vector3 point in GetSquare()) {
            _movePlanes[counter].transform.position = point;

            counter += 1;
        }

        counter = 0;
        foreach (Vector3 point in GetSquareBorder()) {
            _moveArrows[counter].transform.position = point;
            _moveArrows[counter].transform.eulerAngles = new Vector3(0, 90 * counter, 0);

            counter += 1;
        }
    }

    public override void HideOccupied () {
        foreach (GameObject go in _movePlanes) {
            _movePlaneSpawnPool.Despawn(go.transform);
            // Spawn parented these objects under this controller, so they are moved back under the
            // pool. Otherwise destroying this object would destroy pooled instances too.
            go.transform.parent = _movePlaneSpawnPool.transform;
        }
        _movePlanes.Clear();
        foreach (GameObject go in _moveArrows) {
            _movePlaneSpawnPool.Despawn(go.transform);
            go.transform.parent = _movePlaneSpawnPool.transform;
        }
        _moveArrows.Clear();
    }

    /// <summary>
    /// Checks every plane without stopping early so that each one gets a colour. Each plane tests a
    /// 1x1 footprint with zero height at its own position. The combined result is also stored in
    /// IsIntersect.
    /// </summary>
    public override bool CheckIntersect () {
        bool isIntersect = false;
        foreach (GameObject pointGo in _movePlanes) {
            Renderer renderer = pointGo.GetComponentInChildren<Renderer>();

            bool isOccupied = GridSystem.IsOccupied(pointGo.transform.position, new Vector3(1f, 0f, 1f));
            bool canOccupy = GridSystem.CanOccupy(pointGo.transform.position, new Vector3(1f, 0f, 1f), TileTypes);

            if(isOccupied || ! canOccupy) {
                renderer.material.color = Color.red;
                isIntersect = true;
            }
            else {
                renderer.material.color = Color.green;
            }
        }
        IsIntersect = isIntersect;
        return IsIntersect;
    }
}
