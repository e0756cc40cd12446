using System;
using System.Threading;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Runs the bundle update service's calls to the update service on worker threads, several at once; the service
	/// waits for each on the main thread a frame later, so its steps take the same frames whatever the threads do.
	/// </summary>
	public class ParallelBundleUpdateServiceThreadManager
	{
		public class Job
		{
			private readonly Thread _Thread;

			internal Job(Action work)
			{
				_Thread = new Thread(() => {
					try
					{
						work();
					}
					catch (Exception e)
					{
						Error = e;
					}
				});
				_Thread.IsBackground = true;
				_Thread.Start();
			}

			public Exception Error { get; private set; }

			public void Wait()
			{
				_Thread.Join();
			}
		}

		public static ParallelBundleUpdateServiceThreadManager Instance { get; private set; }

		public static ParallelBundleUpdateServiceThreadManager Instantiate()
		{
			return Instance ?? (Instance = new ParallelBundleUpdateServiceThreadManager());
		}

		internal Job Run(Action work)
		{
			return new Job(work);
		}
	}
}
