// ReSharper disable InconsistentNaming

namespace BrineTor.Models.DB
{
	using EvdaFen.Data;
	using SQLite;
	
	/// <summary>
	/// Row type for quest_reward_item, giving an item id and quantity for a quest id. QuestId is
	/// indexed but not unique, so one quest can list several reward items. Only SetInt has cases,
	/// and the other setters discard what they receive.
	/// </summary>
	[global::SQLite.Table("quest_reward_item")]
	public class QuestRewardItem : IDataAccessObject, IDataSetter
	{
        #region SQLite.net integration

        /// <summary>
        /// Matching is on property names. SetInt("ItemId", 12) sets ItemId to 12, while "item_id"
        /// or "itemid" matches no case and is ignored.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "QuestRewardItemId":
                    QuestRewardItemId = value;
                    break;
                // QuestId and ItemId are stored as plain ints, with no check that the quest or
                // item exists.
                case "QuestId":
                    QuestId = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                // Quantity is stored as given; zero or negative values are not rejected here.
                case "Quantity":
                    Quantity = value;
                    break;
            }
        }

        /// <summary>
        /// The table has only int columns, so these setters are empty and any value passed to them
        /// is dropped.
        /// </summary>
        public virtual void SetFloat(string columnName, float value) { }
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        public virtual void SetString(string columnName, string value) { }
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
        /// <summary>quest_reward_item_id: int</summary>
		[global::SQLite.AutoIncrement, global::SQLite.Column("quest_reward_item_id"), global::SQLite.PrimaryKey]
		public int QuestRewardItemId { get; set; } // quest_reward_item_id (Primary key) (not-null)

		/// <summary>quest_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("quest_id")]
		public int QuestId { get; set; } // quest_id (not-null) 

		/// <summary>item_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("item_id")]
		public int ItemId { get; set; } // item_id (not-null) 

		/// <summary>quantity: int</summary>
		[global::SQLite.Column("quantity")]
		public int Quantity { get; set; } // quantity (not-null) 
	}
}
// ReSharper restore InconsistentNaming
