using UnityEngine;

namespace EvdaFen.Loader
{
	/// <summary>
	/// Sits on a UI object and loads the texture named by FileName for it, handing it to whoever waits for it.
	/// </summary>
	public class UITextureLoader : MonoBehaviour
	{
		public delegate void OnTextureDelegate(Texture2D texture);
		public delegate void OnTextureListDelegate(Texture2D[] textures);

		public OnTextureDelegate TextureLoaded;
		public OnTextureListDelegate TextureListLoaded;

		private string _FileName;
		public string FileName
		{
			get { return _FileName; }
			set
			{
				_FileName = value;
				Load();
			}
		}

		public static UITextureLoader Get(GameObject go)
		{
			var loader = go.GetComponent<UITextureLoader>();
			return loader != null ? loader : go.AddComponent<UITextureLoader>();
		}

		private void Load()
		{
			var texture = TextureLoader.Load(_FileName);
			if (texture == null)
			{
				EvdaFenDebugTrace.TaggedWarning(GetType().Name, "No texture {0}", _FileName);
				return;
			}

			if (TextureLoaded != null)
				TextureLoaded(texture);
			if (TextureListLoaded != null)
				TextureListLoaded(new Texture2D[] { texture });
		}
	}
}
