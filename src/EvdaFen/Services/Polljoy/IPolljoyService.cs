namespace EvdaFen.Services.Polljoy
{
	/// <summary>
	/// In-game polls from the Polljoy service.
	/// </summary>
	public interface IPolljoyService
	{
		bool AutoShowPoll { get; set; }

		void StartSession(string appId, string userId);
	}
}
