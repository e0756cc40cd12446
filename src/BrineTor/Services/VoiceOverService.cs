/*
 * Plays one voice-over clip at a time. It loads the clip from Resources under Sounds/, adds it to
 * the vo audio category and plays it. When playback ends, it removes and unloads the clip.
 * _currentFileName doubles as a busy flag, set in Play and cleared in UnloadAudioObject.
 */
using EvdaFen.IO;
using EvdaFen.Logging;
using UnityEngine;

namespace BrineTor.Services
{
	public class VoiceOverService : IVoiceOverService
	{
		string _currentFileName = string.Empty;

		public VoiceOverService()
		{
		}

		public void Play(string key)
		{
			// When the vo category volume is zero, nothing is loaded or played.
			if(AudioController.GetCategoryVolume("vo") == 0) return;

			// A request arriving while another clip is still playing is dropped, not queued.
			if(string.IsNullOrEmpty(_currentFileName))
			{
				_currentFileName = key.ToString();

				AudioClip clip = Resources.Load("Sounds/" + _currentFileName) as AudioClip;

				AudioController.AddToCategory(AudioController.GetCategory("vo"), clip, _currentFileName);

				AudioObject newObject = AudioController.Play(_currentFileName);

				newObject.completelyPlayedDelegate += UnloadAudioObject;
			}
		}

		void UnloadAudioObject(AudioObject audioObject)
		{
			audioObject.completelyPlayedDelegate -= UnloadAudioObject;

			// Must run before _currentFileName is cleared below, because that name identifies the
			// audio item to remove.
			AudioController.RemoveAudioItem(_currentFileName);

			audioObject.audioItem.UnloadAudioClip();

			audioObject.DestroyAudioObject();

			_currentFileName = string.Empty;
		}
	}
}
