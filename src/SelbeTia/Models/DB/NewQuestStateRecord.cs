
/*
 * Maps one row of the SQLite table new_quest_state_record through sqlite-net attributes, linking a
 * device, a user and a quest to a state string.
 */
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB{
	[Table ("new_quest_state_record")]
	public class NewQuestStateRecord: IDataAccessObject {
		public NewQuestStateRecord () {
		}
		
		/// <summary>
		/// This key is not auto-incremented, so the caller must supply it before inserting.
		/// </summary>
		[Column("quest_state_record_id"), PrimaryKey]
		public int QuestStateRecordId {
			get; set;
		}

		[Column("device_id"), Indexed]
		public int DeviceId {
			get; set;
		}

		[Column("selbetia_user_id"), Indexed]
		public int SelbeTiaUserId	 {
			get; set;
		}

		[Column("quest_id"), Indexed]
		public int QuestId {
			get; set;
		}
		
		[Column("state"), Indexed]
		public string State {
			get; set;
		}

		[Column("is_completed_by_right_iq")]
		public int IsCompletedByRightIq{
			get; set;
		}

		[Column("last_update")]
		public int LastUpdate {
			get; set;
		}
	}
}
