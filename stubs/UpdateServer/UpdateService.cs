// Stand-in for the studio's update server "Elvoria_Domain_Model_Evnetix_UpdateService" (no network here): it serves the
// content shipped with the game, data/app.sql, as the one bundle app.db (built from that SQL on download); no other update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SQLite;
using SQLitePCL;

namespace UpdateServer
{
	public class UpdateService
	{
		public const string Name = "Elvoria_Domain_Model_Evnetix_UpdateService";
		public const string ContentBundle = "app.db";

		static readonly string ContentPath = Path.Combine(AppContext.BaseDirectory, "data", "app.sql");

		UpdateService() { }

		// Fails as an unreachable server does for any service but the one served here.
		public static UpdateService Connect(string serviceName)
		{
			if (serviceName != Name) throw new IOException("Update service '" + serviceName + "' cannot be reached");
			return new UpdateService();
		}

		// The bundles for the given application version and device: the shipped content, versioned by its text.
		public IList<UpdateBundle> CheckForUpdate(string appVersion, string platform, string textureQuality, string imageQuality, string versionHash)
		{
			string version;
			using (var sha1 = SHA1.Create())
				version = Convert.ToHexString(sha1.ComputeHash(File.ReadAllBytes(ContentPath))).Substring(0, 12).ToLowerInvariant();
			return new List<UpdateBundle> { new UpdateBundle { Name = ContentBundle, Version = version } };
		}

		// Writes the bundle to path: a fresh SQLite file with data/app.sql executed into it.
		public void Download(UpdateBundle bundle, string path)
		{
			if (bundle.Name != ContentBundle) throw new FileNotFoundException("No bundle " + bundle.Name + " on the update service");
			var sql = File.ReadAllText(ContentPath, Encoding.UTF8);
			File.Delete(path);
			using (var connection = new SQLiteConnection(path))
			{
				connection.BeginTransaction();
				string error;
				if (raw.sqlite3_exec(connection.Handle, sql, out error) != raw.SQLITE_OK)
				{
					connection.Rollback();
					throw new InvalidDataException("data/app.sql: " + error);
				}
				connection.Commit();
			}
		}
	}
}
