// ReSharper disable InconsistentNaming

namespace BrineTor.Models.DB
{
	using EvdaFen.Data;
	using SQLite;
	
	/// <summary>
	/// Row type for the quest table, holding a title, description, unlock level, ordering value and
	/// character id. It also holds an auto-start flag, coin, gem and XP rewards, and the dialog
	/// group ids for start and finish. The IDataSetter methods match on the C# property name and
	/// ignore names and types they do not list. Only the int, bool and string setters have cases.
	/// </summary>
	[global::SQLite.Table("quest")]
	public class Quest : IDataAccessObject, IDataSetter
	{
        #region SQLite.net integration

        /// <summary>
        /// Nine int columns are handled. SetInt("RewardCoin", 50) sets RewardCoin to 50, but
        /// SetInt("reward_coin", 50) matches nothing, because the cases use property names and not
        /// the SQL column names.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                // The key can be assigned so a loaded row keeps its stored id. AutoIncrement
                // concerns how SQLite assigns it on insert.
                case "QuestId":
                    QuestId = value;
                    break;
                // UnlockLevel and QuestOrder are indexed columns stored as given, with no range
                // check. Nothing here keeps QuestOrder unique across quests.
                case "UnlockLevel":
                    UnlockLevel = value;
                    break;
                case "QuestOrder":
                    QuestOrder = value;
                    break;
                case "CharacterId":
                    CharacterId = value;
                    break;
                // The three reward amounts are independent ints, and zero or negative values pass
                // through unchanged.
                case "RewardCoin":
                    RewardCoin = value;
                    break;
                case "RewardGem":
                    RewardGem = value;
                    break;
                case "RewardXp":
                    RewardXp = value;
                    break;
                // The start and finish dialog group ids are plain ints, with no check that such
                // groups exist.
                case "StartDialogGroupId":
                    StartDialogGroupId = value;
                    break;
                case "FinishDialogGroupId":
                    FinishDialogGroupId = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value) { }
        public virtual void SetDouble(string columnName, double value) { }
        /// <summary>
        /// AutoStart is the only bool column. It stays at the bool default of false unless a value
        /// is set through this method.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "AutoStart":
                    AutoStart = value;
                    break;
            }
        }

        /// <summary>
        /// Title and description are assigned as received, null or empty included. No length limit
        /// or trimming is applied here.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "QuestTitle":
                    QuestTitle = value;
                    break;
                case "Description":
                    Description = value;
                    break;
            }
        }

        /// <summary>
        /// The remaining setters have empty bodies because the table has no column of these types.
        /// </summary>
        public virtual void SetDateTime(string columnName, System.DateTime value) { }
        public virtual void SetByte(string columnName, byte value) { }
        public virtual void SetSByte(string columnName, sbyte value) { }
        public virtual void SetInt16(string columnName, short value) { }
        public virtual void SetUInt16(string columnName, ushort value) { }
        public virtual void SetUInt32(string columnName, uint value) { }
        public virtual void SetLong(string columnName, long value) { }
        public virtual void SetDecimal(string columnName, decimal value) { }
        public virtual void SetByteArray(string columnName, byte[] value) { }
        #endregion
        /// <summary>quest_id: int</summary>
		[global::SQLite.AutoIncrement, global::SQLite.Column("quest_id"), global::SQLite.PrimaryKey]
		public int QuestId { get; set; } // quest_id (Primary key) (not-null) 

		/// <summary>quest_title: nvarchar2</summary>
		[global::SQLite.Column("quest_title")]
		public string QuestTitle { get; set; } // quest_title (not-null) 

		/// <summary>unlock_level: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("unlock_level")]
		public int UnlockLevel { get; set; } // unlock_level (not-null) 

		/// <summary>quest_order: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("quest_order")]
		public int QuestOrder { get; set; } // quest_order (not-null) 

		/// <summary>description: nvarchar2</summary>
		[global::SQLite.Column("description")]
		public string Description { get; set; } // description (not-null) 

		/// <summary>character_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("character_id")]
		public int CharacterId { get; set; } // character_id (not-null) 

		/// <summary>auto_start: bool</summary>
		[global::SQLite.Column("auto_start")]
		public bool AutoStart { get; set; } // auto_start (not-null) 

		/// <summary>reward_coin: int</summary>
		[global::SQLite.Column("reward_coin")]
		public int RewardCoin { get; set; } // reward_coin (not-null) 

		/// <summary>reward_gem: int</summary>
		[global::SQLite.Column("reward_gem")]
		public int RewardGem { get; set; } // reward_gem (not-null) 

		/// <summary>reward_xp: int</summary>
		[global::SQLite.Column("reward_xp")]
		public int RewardXp { get; set; } // reward_xp (not-null) 

		/// <summary>start_dialog_group_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("start_dialog_group_id")]
		public int StartDialogGroupId { get; set; } // start_dialog_group_id (not-null) 

		/// <summary>finish_dialog_group_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("finish_dialog_group_id")]
		public int FinishDialogGroupId { get; set; } // finish_dialog_group_id (not-null) 
	}
}
// ReSharper restore InconsistentNaming
