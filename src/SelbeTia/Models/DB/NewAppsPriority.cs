
/*
 * Maps one row of the SQLite table new_apps_priority through sqlite-net attributes, with one
 * property per column and no logic of its own.
 */
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB{
	[Table ("new_apps_priority")]
	public class NewAppsPriority: IDataAccessObject {
		public NewAppsPriority () {
		}
		
		/// <summary>
		/// This key is not auto-incremented, so the caller must set AppId before inserting.
		/// </summary>
		[Column("app_id"), PrimaryKey]
		public int AppId {
			get; set;
		}

		[Column("app_name")]
		public string AppName {
			get; set;
		}

		[Column("app_short_form")]
		public string AppShortForm {
			get; set;
		}

		[Column("priority")]
		public int Priority {
			get; set;
		}

		[Column("state"), Indexed]
		public string State {
			get; set;
		}

		[Column("ios_path")]
		public string IosPath {
			get; set;
		}

		[Column("android_path")]
		public string AndroidPath {
			get; set;
		}

		[Column("kindle_path")]
		public string KindlePath {
			get; set;
		}

		[Column("last_update")]
		public int LastUpdate {
			get; set;
		}

		/// <summary>
		/// Flags like this one and State are stored as indexed strings rather than booleans.
		/// </summary>
		[Column("can_download"),Indexed]
		public string CanDownload {
			get; set;
		}
	}
}
