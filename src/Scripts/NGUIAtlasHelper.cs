using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Fills an NGUI atlas at run time: its texture, and its sprites from an XML sprite list (elements with an "n" or "name" attribute).
/// </summary>
public static class NGUIAtlasHelper
{
	public static void LoadAtlasTextures(UIAtlas atlas, Texture2D[] textures)
	{
		if (textures == null || textures.Length == 0)
			return;

		if (atlas.spriteMaterial == null)
			atlas.spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));

		// Only the first texture is used.
		atlas.spriteMaterial.mainTexture = textures[0];
		atlas.MarkAsChanged();
	}

	public static void LoadSpriteData(UIAtlas atlas, string xml)
	{
		atlas.spriteList.Clear();
		foreach (var element in XDocument.Parse(xml).Descendants())
		{
			// Any element at any depth with a name counts. Only the name is read, and all other
			// sprite fields keep their defaults.
			var name = element.Attribute("n") ?? element.Attribute("name");
			if (name != null)
				atlas.spriteList.Add(new UISpriteData { name = name.Value });
		}
	}
}
