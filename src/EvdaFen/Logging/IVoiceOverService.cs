namespace EvdaFen.Logging
{
	/// <summary>
	/// Plays voice-over lines by key.
	/// </summary>
	public interface IVoiceOverService
	{
		void Play(string key);
	}
}
