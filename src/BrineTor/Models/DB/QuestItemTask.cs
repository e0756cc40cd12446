// ReSharper disable InconsistentNaming

namespace BrineTor.Models.DB
{
	using EvdaFen.Data;
	using SQLite;
	
	/// <summary>
	/// Row type for the quest_item_task table, linking a quest id to a task type string, an item id
	/// and a quantity. QuestId is indexed but not a key, so several rows can share one quest. The
	/// setters match on property names and ignore anything they do not list.
	/// </summary>
	[global::SQLite.Table("quest_item_task")]
	public class QuestItemTask : IDataAccessObject, IDataSetter
	{
        #region SQLite.net integration

        /// <summary>
        /// Four int columns are handled. SetInt("Quantity", 10) sets Quantity to 10, while an
        /// unlisted name such as "quantity" leaves the object unchanged.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "QuestItemTaskId":
                    QuestItemTaskId = value;
                    break;
                // QuestId and ItemId are stored as plain ints, with no check that the quest or
                // item exists.
                case "QuestId":
                    QuestId = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                // Quantity is stored as given, with zero and negative values included.
                case "Quantity":
                    Quantity = value;
                    break;
            }
        }

        /// <summary>
        /// The table has no float, double or bool column, so values passed to these setters are
        /// dropped.
        /// </summary>
        public virtual void SetFloat(string columnName, float value) { }
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        /// <summary>
        /// TaskType is the only string column. It is stored exactly as received, null included,
        /// with no check against a fixed set of task names.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "TaskType":
                    TaskType = value;
                    break;
            }
        }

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
        /// <summary>quest_item_task_id: int</summary>
		[global::SQLite.AutoIncrement, global::SQLite.Column("quest_item_task_id"), global::SQLite.PrimaryKey]
		public int QuestItemTaskId { get; set; } // quest_item_task_id (Primary key) (not-null) 

		/// <summary>quest_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("quest_id")]
		public int QuestId { get; set; } // quest_id (not-null) 

		/// <summary>task_type: nvarchar2</summary>
		[global::SQLite.Indexed, global::SQLite.Column("task_type")]
		public string TaskType { get; set; } // task_type (not-null) 

		/// <summary>item_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("item_id")]
		public int ItemId { get; set; } // item_id (not-null) 

		/// <summary>quantity: int</summary>
		[global::SQLite.Column("quantity")]
		public int Quantity { get; set; } // quantity (not-null) 
	}
}
// ReSharper restore InconsistentNaming
