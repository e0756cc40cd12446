using UnityEngine;

/// <summary>
/// Keeps a UI object over a world object: each frame it takes the screen point of the target (plus an offset).
/// </summary>
public class UIFollow : MonoBehaviour
{
	public Transform Target;
	public Vector3 Offset;

	private Camera _WorldCamera;
	private Camera _UICamera;

	public void Init()
	{
		_UICamera = NGUITools.FindCameraForLayer(gameObject.layer);
		// Without a target, Camera.main is used. LateUpdate retries Init while either camera is
		// missing.
		_WorldCamera = Target != null ? NGUITools.FindCameraForLayer(Target.gameObject.layer) : Camera.main;
	}

	/// <summary>
	/// LateUpdate runs after objects have moved this frame, so the UI does not trail its target.
	/// </summary>
	void LateUpdate()
	{
		if (Target == null)
			return;

		if (_WorldCamera == null || _UICamera == null)
		{
			Init();
			if (_WorldCamera == null || _UICamera == null)
				return;
		}

		var viewport = _WorldCamera.WorldToViewportPoint(Target.position + Offset);
		var position = _UICamera.ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 0f));
		// The UI object keeps its own depth instead of the camera plane's.
		position.z = transform.position.z;
		transform.position = position;
	}
}
