namespace EvdaFen.Threading
{
	/// <summary>
	/// Yielded by a UIThreadDispatcher task: the task resumes after this many seconds of engine time.
	/// </summary>
	public class ContinueAfterSeconds
	{
		public ContinueAfterSeconds(float seconds)
		{
			Seconds = seconds;
		}

		public float Seconds { get; private set; }
	}
}
