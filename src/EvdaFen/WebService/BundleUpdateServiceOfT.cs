namespace EvdaFen.WebService
{
	/// <summary>
	/// The one instance of a bundle update service. Reset stops it (no more callbacks) and drops it, so that the next
	/// scene's launching handler gets a fresh one.
	/// </summary>
	public abstract class BundleUpdateService<T> where T : BundleUpdateService<T>, new()
	{
		private static T _Instance;

		public static T Instance
		{
			get { return _Instance ?? (_Instance = new T()); }
		}

		public static void Reset()
		{
			if (_Instance != null)
			{
				EvdaFenDebugTrace.TaggedTrace(typeof(T).Name, "Reset");
				_Instance.Stop();
				_Instance = null;
			}
		}

		protected abstract void Stop();
	}
}
