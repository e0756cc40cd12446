using UnityEngine;

/// <summary>
/// Update also runs in the editor, drawing the skeleton outside play mode.
/// </summary>
[ExecuteInEditMode]

public class BoneDebug : MonoBehaviour {

	// Draw a cute little wireframe of the specified transform
	void DrawBone (Transform t) {
		
		// Enumerates direct children only; recursion covers deeper bones, and the root gets no
		// axes.
		foreach (Transform t1 in t) {
			
			float sz = 0.05f;
			
			// Setup three main vectors
			Vector3 vx = new Vector3(sz,  0,  0);
			Vector3 vy = new Vector3(0,  sz,  0);
			Vector3 vz = new Vector3(0,  0,  sz);
			
			// Rotate by bone's orientation
			vx = t1.rotation * vx;
			vy = t1.rotation * vy;
			vz = t1.rotation * vz;
			
			// Draw three vectors of the bone
			
			Debug.DrawLine( t.position * 0.1f + t1.position * 0.9f,  t.position * 0.9f + t1.position * 0.1f, Color.white);
			
			Debug.DrawLine( t1.position,  t1.position + vx,  Color.red);
			Debug.DrawLine( t1.position,  t1.position + vy,  Color.green);
			Debug.DrawLine( t1.position,  t1.position + vz, Color.blue);
			
			// Recursively draw
			DrawBone(t1);
		}

	}
	
	// Draw bones each frame
	void Update () {
		DrawBone(transform);	
	}

}
