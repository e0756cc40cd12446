using UnityEngine;

/// <summary>
/// The camera that films a dialog character into a texture the UI shows; it films only while the texture exists.
/// </summary>
public class RenderTextureCameraController : MonoSingleton<RenderTextureCameraController>
{
	public Camera RenderCamera;
	public int TextureWidth = 512;
	public int TextureHeight = 512;

	private RenderTexture _RenderTexture;

	public Texture GetOrCreateRenderTexture()
	{
		if (_RenderTexture == null)
		{
			// 24-bit depth buffer. The texture is reused until DestroyRenderTexture.
			_RenderTexture = new RenderTexture(TextureWidth, TextureHeight, 24);
		}
		if (RenderCamera == null)
		{
			RenderCamera = GetComponentInChildren<Camera>();
		}
		if (RenderCamera != null)
		{
			RenderCamera.targetTexture = _RenderTexture;
			RenderCamera.enabled = true;
		}
		return _RenderTexture;
	}

	public void DestroyRenderTexture()
	{
		if (RenderCamera != null)
		{
			// The camera is detached before the texture is released, so it never renders into a
			// freed texture.
			RenderCamera.targetTexture = null;
			RenderCamera.enabled = false;
		}
		if (_RenderTexture != null)
		{
			_RenderTexture.Release();
			Destroy(_RenderTexture);
			_RenderTexture = null;
		}
	}
}
