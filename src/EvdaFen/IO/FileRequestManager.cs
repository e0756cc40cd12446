/*
 * Resolves a file name to its bytes through a single shared instance. Instantiate must run before
 * Instance is used. Each call to Instantiate replaces the previous instance. Reading is delegated
 * to PlatformFileUtilities, which returns null for a missing file.
 */
using System.IO;
using UnityEngine;

namespace EvdaFen.IO
{
	/// <summary>
	/// Finds a named file among the documents (downloaded content) first, then the streaming assets (shipped content).
	/// </summary>
	public class FileRequestManager
	{
		private readonly StoragePath _StoragePath;
		private readonly PlatformFileUtilities _FileUtilities;

		private FileRequestManager(StoragePath storagePath, PlatformFileUtilities fileUtilities)
		{
			_StoragePath = storagePath;
			_FileUtilities = fileUtilities;
		}

		public static FileRequestManager Instance { get; private set; }

		public static FileRequestManager Instantiate(StoragePath storagePath, PlatformFileUtilities fileUtilities)
		{
			Instance = new FileRequestManager(storagePath, fileUtilities);
			return Instance;
		}

		public byte[] Load(string fileName)
		{
			// A copy in the documents folder wins over the shipped one. Null comes back only when
			// both paths lack the file.
			return _FileUtilities.ReadAllBytes(_StoragePath.GetSecureDocumentPath(fileName))
				?? _FileUtilities.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, fileName));
		}
	}
}
