namespace EvdaFen.WebService
{
	/// <summary>
	/// How far a step of the bundle update service has gone; the service updates it in place on the main thread.
	/// </summary>
	public class UpdateProgress
	{
		public ProgressState State { get; protected set; }

		public float Progress { get; protected set; }

		internal void Start()
		{
			State = ProgressState.InProgress;
			Progress = 0f;
		}

		internal void Complete()
		{
			State = ProgressState.Complete;
			Progress = 1f;
		}

		internal void Fail()
		{
			State = ProgressState.Failed;
		}
	}
}
