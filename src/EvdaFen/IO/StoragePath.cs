/*
 * Builds paths inside the engine's persistent data folder. The folder is chosen once, at
 * Instantiate, and each call to Instantiate replaces the shared instance.
 */
using System.IO;
using UnityEngine;

namespace EvdaFen.IO
{
	/// <summary>
	/// Where the application keeps its files: the engine's persistent data folder.
	/// </summary>
	public class StoragePath
	{
		private readonly string _DocumentPath;

		private StoragePath(string documentPath)
		{
			_DocumentPath = documentPath;
		}

		public static StoragePath Instance { get; private set; }

		public static StoragePath Instantiate(ApplicationDetails details)
		{
			Instance = new StoragePath(Application.persistentDataPath);
			EvdaFenDebugTrace.TaggedTrace("StoragePath", "Documents in {0}", Instance._DocumentPath);
			return Instance;
		}

		public string GetSecureDocumentPath(string name)
		{
			// Creating the folder each time means callers can write to the returned path at once.
			// The call does nothing when the folder already exists.
			Directory.CreateDirectory(_DocumentPath);
			return Path.Combine(_DocumentPath, name);
		}
	}
}
