/*
 * Computes a world-space axis-aligned box around the object and stores its center and eight
 * corners. The box comes from the object's own Collider or, failing that, from the renderer bounds
 * of every child MeshFilter. Start fills these values once, so UpdateCorners must be called again
 * after the object moves or changes. Update only redraws the cached corners as debug lines while
 * IsDebug is set, and AdjustCamera reads Center and Corners, so it relies on UpdateCorners having
 * run first.
 */
using System.Linq;
using UnityEngine;

public class CalculateBounds : MonoBehaviour
{
    #region Case의 가운데를 찾아주는 부분입니다.
    public bool ColliderBased = true;
    public bool IsDebug = false;
    public Vector3 Center = Vector3.zero;
    public Vector3[] Corners = new Vector3[8];
    /// <summary>
    /// Stays identity in this code, so the corners are never rotated and the box stays aligned to
    /// the world axes.
    /// </summary>
    Quaternion quaternion = Quaternion.identity;
    private Vector3 topFrontLeft;
    private Vector3 topFrontRight;
    private Vector3 topBackLeft;
    private Vector3 topBackRight;
    private Vector3 bottomFrontLeft;
    private Vector3 bottomFrontRight;
    private Vector3 bottomBackLeft;
    private Vector3 bottomBackRight;

    // Use this for initialization
    void Start ()
    {
        UpdateCorners();
    }
   
	public void UpdateCorners ()
    {
        Bounds bounds;
        Collider coll;

        if (ColliderBased && (coll = GetComponent<Collider>()) != null)
        {
            bounds = coll.bounds;
        }
        else
        {
            // The box starts as a zero-size point at the object's position, so that position is
            // always inside the result even when the meshes lie elsewhere.
            bounds = new Bounds(transform.position, Vector3.zero);
            var renderer = GetComponentsInChildren<MeshFilter>();
            foreach (MeshFilter r in renderer)
            {
                bounds.Encapsulate(r.renderer.bounds);
            }
        }

        Center = bounds.center;
        var ext = bounds.extents;
        // Each corner flips the signs of the half-size per axis: with center (0,0,0) and extents
        // (1,2,3), Corners[0] is (1,2,3) and Corners[6] is (-1,-2,-3). Indices 0 to 3 are the top
        // face and 4 to 7 the bottom face.
        Corners[0] = topFrontRight = Center + quaternion * Vector3.Scale(ext, new Vector3(1, 1, 1));
        Corners[1] = topFrontLeft = Center + quaternion * Vector3.Scale(ext, new Vector3(-1, 1, 1));
        Corners[2] = topBackLeft = Center + quaternion * Vector3.Scale(ext, new Vector3(-1, 1, -1));
        Corners[3] = topBackRight = Center + quaternion * Vector3.Scale(ext, new Vector3(1, 1, -1));
        Corners[4] = bottomFrontRight = Center + quaternion * Vector3.Scale(ext, new Vector3(1, -1, 1));
        Corners[5] = bottomFrontLeft = Center + quaternion * Vector3.Scale(ext, new Vector3(-1, -1, 1));
        Corners[6] = bottomBackLeft = Center + quaternion * Vector3.Scale(ext, new Vector3(-1, -1, -1));
        Corners[7] = bottomBackRight = Center + quaternion * Vector3.Scale(ext, new Vector3(1, -1, -1));
    }

    void Update()
    {
        // The lines use the cached private corners, so they show the box as of the last
        // UpdateCorners call, not the current pose.
        if (IsDebug)
        {
            Debug.DrawLine(topFrontLeft, topFrontRight);
            Debug.DrawLine(bottomFrontLeft, bottomFrontRight);
            Debug.DrawLine(topBackLeft, topBackRight);
            Debug.DrawLine(bottomBackLeft, bottomBackRight);

            Debug.DrawLine(topFrontLeft, topBackLeft);
            Debug.DrawLine(topFrontRight, topBackRight);
            Debug.DrawLine(bottomFrontLeft, bottomBackLeft);
            Debug.DrawLine(bottomFrontRight, bottomBackRight);

            // Vertical
            Debug.DrawLine(topFrontLeft, bottomFrontLeft);
            Debug.DrawLine(topFrontRight, bottomFrontRight);
            Debug.DrawLine(topBackLeft, bottomBackLeft);
            Debug.DrawLine(topBackRight, bottomBackRight);
        }
    }

    void AdjustCamera()
    {
        var camera = NGUITools.FindCameraForLayer(gameObject.layer);
        if (camera == null)
            return;
        camera.transform.position = new Vector3(Center.x, Center.y, camera.transform.position.z);
        camera.transform.LookAt(Center);
        var positions = Corners.Select(x => Camera.main.WorldToViewportPoint(x)).ToArray();
        var minY = positions.Min(v => v.y);
        var maxY = positions.Max(v => v.y);

        // The corners' vertical spread in viewport units scales the current size, so a span from
        // 0.25 to 0.75 halves it.
        camera.orthographicSize = (maxY - minY) * camera.orthographicSize;
    }
    #endregion Case의 가운데를 찾아주는 부분입니다.
}
