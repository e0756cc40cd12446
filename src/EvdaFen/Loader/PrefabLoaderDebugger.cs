/*
 * Copies this component's inspector values into PrefabLoader's static settings on Awake, also in
 * edit mode, so one scene object sets the loading options for all PrefabLoader use.
 */
using UnityEngine;

namespace EvdaFen.Loader
{
	[ExecuteInEditMode()]
	public class PrefabLoaderDebugger : MonoBehaviour
	{
		public bool LoadAsync = false;
		public LoadPrefabFrom LoadPrefabFrom;

		public string EditorOnlyFolder = "Assets";

		void Awake ()
		{
			// In a non-debug player build, the component removes itself before any static setting
			// is changed.
			if (Application.isPlaying && !Debug.isDebugBuild) {
				Destroy (this);
				return;
			}
			UpdateSettings ();
		}

		void UpdateSettings ()
		{
			if (PrefabLoader.LoadAsync != LoadAsync) {
				PrefabLoader.LoadAsync = LoadAsync;
			}
			if (PrefabLoader.LoadPrefabFrom != LoadPrefabFrom) {
				PrefabLoader.LoadPrefabFrom = LoadPrefabFrom;
			}
			if (PrefabLoader.EditorOnlyFolder != EditorOnlyFolder) {
				PrefabLoader.EditorOnlyFolder = EditorOnlyFolder;
			}
		}
	}
}
