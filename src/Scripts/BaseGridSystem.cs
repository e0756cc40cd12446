/*
 * Extends BasicGridSystem with a tile system used as an obstacle map. Instance casts the shared
 * base instance with `as`, so it returns null when that instance is not a BaseGridSystem.
 */
using UnityEngine;
using EvdaFen.Services;
using EvdaFen.Simulation;
using Cirrious.CrossCore;
using Rotorz.Tile;
using Cirrious.MvvmCross.Unity.Platform;

public class BaseGridSystem : BasicGridSystem {
    public Rotorz.Tile.TileSystem TileObstacleMatrix;

    public static new BaseGridSystem Instance {
        get { return BasicGridSystem.Instance as BaseGridSystem; }
    }
}
