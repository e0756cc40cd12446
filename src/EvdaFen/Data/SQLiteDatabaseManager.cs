using System;
using System.Collections.Generic;
using System.IO;
using Cirrious.CrossCore;
using EvdaFen.IO;
using SQLite;

namespace EvdaFen.Data
{
	/// <summary>
	/// Opens a database with its attachments and announces the connection.
	/// </summary>
	public abstract class SQLiteDatabaseManager
	{
		#region Properties

		/// <summary>
		/// Resolves a database name to the path of its file.
		/// </summary>
		public Func<string, string> From { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Databases attached to the connection, each under its file name without extension.
		/// </summary>
		public string[] AttachmentNames { get; set; }

		public bool IsConnected { get; private set; }

		public ISQLiteConnection Connection { get; private set; }

		#endregion

		#region Events

		public event Action<ISQLiteConnection> Connected;

		public event Action Disconnected;

		#endregion

		public static string LoadDatabaseFrom(string name)
		{
			return StoragePath.Instance.GetSecureDocumentPath(name);
		}

		protected abstract ISQLiteConnection CreateConnection(string path);

		public virtual void Upgrade(IList<int> previousVersion)
		{
		}

		public void Connect()
		{
			var path = From(Name);
			Mvx.TaggedTrace(GetType().Name, "Connect {0}", path);
			Connection = CreateConnection(path);

			if (AttachmentNames != null)
			{
				foreach (var attachmentName in AttachmentNames)
				{
					var alias = Path.GetFileNameWithoutExtension(attachmentName);
					Connection.Execute(string.Format("ATTACH DATABASE '{0}' AS {1}", From(attachmentName).Replace("'", "''"), alias));
					Mvx.TaggedTrace(GetType().Name, "Attached {0} as {1}", attachmentName, alias);
				}
			}

			IsConnected = true;
			if (Connected != null)
				Connected(Connection);
		}

		public void Disconnect()
		{
			Mvx.TaggedTrace(GetType().Name, "Disconnect {0}", Name);
			Connection.Close();
			Connection = null;
			IsConnected = false;
			if (Disconnected != null)
				Disconnected();
		}

		/// <summary>
		/// Deletes the database file.
		/// </summary>
		public void Remove()
		{
			var path = From(Name);
			Mvx.TaggedTrace(GetType().Name, "Remove {0}", path);
			if (File.Exists(path))
				File.Delete(path);
		}
	}
}
