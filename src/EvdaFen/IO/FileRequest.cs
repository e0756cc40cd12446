/*
 * Loads a file through FileRequestManager's shared instance. When neither of its locations has the
 * file, Data stays null, Loaded is false and a warning is logged.
 */
namespace EvdaFen.IO
{
	/// <summary>
	/// Loads one file through the FileRequestManager.
	/// </summary>
	public class FileRequest
	{
		public bool Loaded { get; private set; }

		public byte[] Data { get; private set; }

		public void Load(string fileName)
		{
			Data = FileRequestManager.Instance.Load(fileName);
			Loaded = Data != null;
			if (!Loaded)
			{
				EvdaFenDebugTrace.TaggedWarning(GetType().Name, "{0} not found", fileName);
			}
		}
	}
}
