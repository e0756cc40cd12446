/*
 * On Awake, copies the inspector's texture source and folder into TextureLoader's static settings,
 * in edit mode as well, unless a non-debug player build removes the component first.
 */
using UnityEngine;

namespace EvdaFen.Loader
{
	[ExecuteInEditMode()]
	public class TextureLoaderDebugger : MonoBehaviour
	{
		public LoadTextureFrom LoadTextureFrom;

		public string EditorOnlyFolder = "Assets";

		void Awake ()
		{
			if (Application.isPlaying && !Debug.isDebugBuild) {
				Destroy (this);
				return;
			}
			UpdateSettings ();
		}

		void UpdateSettings ()
		{
			if (TextureLoader.LoadTextureFrom != LoadTextureFrom) {
				TextureLoader.LoadTextureFrom = LoadTextureFrom;
			}
			if (TextureLoader.EditorOnlyFolder != EditorOnlyFolder) {
				TextureLoader.EditorOnlyFolder = EditorOnlyFolder;
			}
		}
	}

}
