using System.IO;

namespace EvdaFen.IO
{
	/// <summary>
	/// File access of the platform the game runs on (here plain files).
	/// </summary>
	public class PlatformFileUtilities
	{
		public static PlatformFileUtilities Instance { get; private set; }

		public static PlatformFileUtilities Instantiate()
		{
			Instance = new PlatformFileUtilities();
			return Instance;
		}

		/// <summary>
		/// The file's bytes, or null when there is no such file.
		/// </summary>
		public byte[] ReadAllBytes(string path)
		{
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}
	}
}
