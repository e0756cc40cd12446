// Stand-in for Grid Framework (not available for this build): a rectangular grid placed by its transform, with the grid/world conversions, alignment and line points worked out for real.
using System;
using System.Collections.Generic;
using GridFramework.Vectors;
using UnityEngine;

public class GFRectGrid : MonoBehaviour
{
    public Vector3 spacing = Vector3.one;
    public Vector3 renderFrom = new Vector3(-5f, 0f, -5f);
    public Vector3 renderTo = new Vector3(5f, 0f, 5f);

    public Vector3 GridToWorld(Vector3 gridPoint)
    {
        return transform.position + transform.rotation * Vector3.Scale(gridPoint, spacing);
    }

    public Vector3 WorldToGrid(Vector3 worldPoint)
    {
        var local = Quaternion.Inverse(transform.rotation) * (worldPoint - transform.position);
        return new Vector3(local.x / spacing.x, local.y / spacing.y, local.z / spacing.z);
    }

    public Vector3 NearestBoxG(Vector3 worldPoint)
    {
        var g = WorldToGrid(worldPoint);
        return new Vector3(Floor(g.x) + 0.5f, Floor(g.y) + 0.5f, Floor(g.z) + 0.5f);
    }

    public Vector3 AlignVector3(Vector3 pos, Vector3 scale, BoolVector3 ignoreAxis)
    {
        var g = WorldToGrid(pos);
        return GridToWorld(new Vector3(
            ignoreAxis.x ? g.x : Snap(g.x, scale.x / spacing.x),
            ignoreAxis.y ? g.y : Snap(g.y, scale.y / spacing.y),
            ignoreAxis.z ? g.z : Snap(g.z, scale.z / spacing.z)));
    }

    // An odd number of cells is centred on a box, an even one on a vertex.
    static float Snap(float g, float cells)
    {
        return Mathf.RoundToInt(cells) % 2 != 0 ? Floor(g) + 0.5f : Mathf.RoundToInt(g);
    }

    static float Floor(float f) { return (float)Math.Floor(f); }

    public Vector3[] GetVectrosityPoints(Vector3 from, Vector3 to)
    {
        var points = new List<Vector3>();
        for (float y = from.y; y <= to.y; y++)
        {
            for (float z = from.z; z <= to.z; z++)
            {
                points.Add(GridToWorld(new Vector3(from.x, y, z)));
                points.Add(GridToWorld(new Vector3(to.x, y, z)));
            }
            for (float x = from.x; x <= to.x; x++)
            {
                points.Add(GridToWorld(new Vector3(x, y, from.z)));
                points.Add(GridToWorld(new Vector3(x, y, to.z)));
            }
        }
        if (from.y < to.y)
            for (float x = from.x; x <= to.x; x++)
                for (float z = from.z; z <= to.z; z++)
                {
                    points.Add(GridToWorld(new Vector3(x, from.y, z)));
                    points.Add(GridToWorld(new Vector3(x, to.y, z)));
                }
        return points.ToArray();
    }
}

namespace GridFramework.Vectors
{
    public struct BoolVector3
    {
        public bool x, y, z;
        public BoolVector3(bool x, bool y, bool z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
