using UnityEngine;

namespace EvdaFen.Loader
{
	/// <summary>
	/// Loads a texture by file name; null when nothing is found.
	/// </summary>
	public class TextureLoader
	{
		public static LoadTextureFrom LoadTextureFrom = LoadTextureFrom.Resources;
		public static string EditorOnlyFolder = "Assets";

		public static Texture2D Load(string fileName)
		{
			switch (LoadTextureFrom)
			{
				case LoadTextureFrom.Resources:
					return Resources.Load(fileName) as Texture2D;
			}
			return null;
		}
	}
}
