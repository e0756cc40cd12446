using UnityEngine;

/// <summary>
/// Keeps popped-up UI inside the screen: a bubble past the middle of the screen (plus a margin) is turned to open the other way.
/// </summary>
public class UIController : MonoSingleton<UIController>
{
	public void SetBoundObjectRotation(Transform boundObject, Transform rotateObject)
	{
		// Passing rotateObject twice rotates a single object, with no margin.
		SetBoundObjectRotation(boundObject, rotateObject, rotateObject, Vector2.zero);
	}

	public void SetBoundObjectRotation(Transform boundObject, Transform rotateObject, Transform otherRotateObject, Vector2 margin)
	{
		var camera = NGUITools.FindCameraForLayer(boundObject.gameObject.layer);
		if (camera == null)
		{
			// Rotations stay unchanged when no camera renders this layer.
			return;
		}

		var viewport = camera.WorldToViewportPoint(boundObject.position);
		// The test is in pixels. On a 1920-wide screen with margin.x 100, flipping starts past x
		// 1060.
		var flipX = viewport.x * Screen.width > Screen.width * 0.5f + margin.x;
		var flipY = viewport.y * Screen.height > Screen.height * 0.5f + margin.y;
		// Turning about X flips vertically and turning about Y flips horizontally. Both can apply
		// at once.
		var rotation = Quaternion.Euler(flipY ? 180f : 0f, flipX ? 180f : 0f, 0f);

		rotateObject.localRotation = rotation;
		otherRotateObject.localRotation = rotation;
	}

	public void ResetBoundObjectRotation(Transform rotateObject, Transform otherRotateObject)
	{
		rotateObject.localRotation = Quaternion.identity;
		otherRotateObject.localRotation = Quaternion.identity;
	}
}
