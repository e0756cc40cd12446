/*
 * Plays sounds and reads or sets volumes through static AudioController calls, with music, effects
 * and voice each mapped to one category name.
 */
namespace Cirrious.MvvmCross.Plugins.Sound.Unity
{
	/// <summary>
	/// Sounds through the scene's AudioController: its categories carry the volumes, its items the sounds.
	/// </summary>
	public class MvxUnitySound : IMvxSound
	{
		/// <summary>
		/// Each volume property reads and writes the category with this name, so changing a string
		/// changes which category it controls.
		/// </summary>
		const string MusicCategory = "music";
		const string SFXCategory = "sfx";
		const string VoiceCategory = "vo";

		public float MusicVolume
		{
			get { return AudioController.GetCategoryVolume(MusicCategory); }
			set { AudioController.SetCategoryVolume(MusicCategory, value); }
		}

		public float SFXVolume
		{
			get { return AudioController.GetCategoryVolume(SFXCategory); }
			set { AudioController.SetCategoryVolume(SFXCategory, value); }
		}

		public float VoiceVolume
		{
			get { return AudioController.GetCategoryVolume(VoiceCategory); }
			set { AudioController.SetCategoryVolume(VoiceCategory, value); }
		}

		public void Play(string audioID)
		{
			AudioController.Play(audioID);
		}

		public void PlayMusicPlaylist()
		{
			AudioController.PlayMusicPlaylist();
		}
	}
}
