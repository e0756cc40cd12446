/*
 * Holds no image data: each constructor has an empty body, and each static loader returns null.
 */
using UnityEngine;

namespace UIKit
{
	public class UIImage
	{
		public UIImage() { }
		public UIImage (string fileName) {}
		public UIImage (byte[] data) {}

		public static UIImage FromBundle (string name, string bundle)
		{
			return null;
		}

		public static UIImage FromFile (string fileName)
		{
			return null;
		}

		public static UIImage FromResource(string resourcePath)
		{
			return null;
		}

		public static UIImage FromAssetBundle(string name, string assetBundle)
		{
			return null;
		}

		public static UIImage LoadFromData(byte[] data)
		{
			return null;
		}
	}
}
