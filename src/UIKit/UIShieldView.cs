/*
 * Builds a full-screen shield from a panel, a black texture widget and a trigger box collider. The
 * widget and collider are sized to ten times the screen, so a 1920 by 1080 screen gives 19200 by
 * 10800. The panel starts at alpha 0, so the shield is invisible until its alpha is raised.
 */
using UnityEngine;

namespace UIKit
{
	public class UIShieldView : UIView
	{
		public static UIShieldView Create()
		{
			var shieldViewObject = new GameObject();
			shieldViewObject.name = typeof(UIShieldView).Name;
			shieldViewObject.layer = LayerMask.NameToLayer("UI");
			var shieldView = shieldViewObject.AddComponent<UIShieldView>();

			var panel = shieldView.gameObject.AddComponent<UIPanel>();
			var background = NGUITools.AddWidget<UITexture>(shieldView.gameObject);
			background.material = new Material(Shader.Find("Sprites/Default"));
			background.mainTexture = new Texture2D(2, 2, TextureFormat.RGBA4444, false);
			background.material.SetColor("_Color", Color.black);
			background.SetDimensions(Screen.width * 10, Screen.height * 10);
			
			var boxCollider = shieldView.gameObject.AddComponent<BoxCollider>();
			boxCollider.center = new Vector3(0.0f, 0.0f, 0.0f);
			boxCollider.size = new Vector3(Screen.width * 10, Screen.height * 10, 0.0f);
			boxCollider.isTrigger = true;

			panel.alpha = 0f;

			return shieldView;
		}
	}
}
