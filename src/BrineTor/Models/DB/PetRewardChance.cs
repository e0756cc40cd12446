// ReSharper disable InconsistentNaming

namespace BrineTor.Models.DB
{
	using EvdaFen.Data;
	using SQLite;
	
	/// <summary>
	/// Row type for the pet_reward_chance table, holding a character id, a reward currency type, an
	/// item id, a reward quantity and a reward chance. The setters match on C# property names, and
	/// names or value types they do not list are ignored without error.
	/// </summary>
	[global::SQLite.Table("pet_reward_chance")]
	public class PetRewardChance : IDataAccessObject, IDataSetter
	{
        #region SQLite.net integration

        /// <summary>
        /// Int columns are matched on property names. SetInt("CharacterId", 7) sets CharacterId to
        /// 7, while "character_id" matches no case and leaves the object unchanged.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                // ReSharper disable once StringLiteralTypo
                case "PetRewardChanceId":
                    PetRewardChanceId = value;
                    break;
                // CharacterId and ItemId are stored as plain ints; this class does not check that
                // they refer to existing rows.
                case "CharacterId":
                    CharacterId = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                // RewardQuantity is kept as given, with zero and negative values included.
                case "RewardQuantity":
                    RewardQuantity = value;
                    break;
            }
        }

        /// <summary>
        /// RewardChance is the only float column. A value passed to SetDouble would be dropped,
        /// since that method has an empty body.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                // The chance is not clamped, so values outside 0 to 1 are stored unchanged.
                case "RewardChance":
                    RewardChance = value;
                    break;
            }
        }

        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        /// <summary>
        /// RewardCurrencyType is the one string column and is assigned as received, null included.
        /// No check ties it to a fixed set of values.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "RewardCurrencyType":
                    RewardCurrencyType = value;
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
        /// <summary>pet_reward_chance_id: int</summary>
		[global::SQLite.AutoIncrement, global::SQLite.Column("pet_reward_chance_id"), global::SQLite.PrimaryKey]
		public int PetRewardChanceId { get; set; } // pet_reward_chance_id (Primary key) (not-null) 

		/// <summary>character_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("character_id")]
		public int CharacterId { get; set; } // character_id (not-null) 

		/// <summary>reward_currency_type: nvarchar2</summary>
		[global::SQLite.Indexed, global::SQLite.Column("reward_currency_type")]
		public string RewardCurrencyType { get; set; } // reward_currency_type (not-null) 

		/// <summary>item_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("item_id")]
		public int ItemId { get; set; } // item_id (not-null) 

		/// <summary>reward_quantity: int</summary>
		[global::SQLite.Column("reward_quantity")]
		public int RewardQuantity { get; set; } // reward_quantity (not-null) 

		/// <summary>reward_chance: real</summary>
		[global::SQLite.Column("reward_chance")]
		public float RewardChance { get; set; } // reward_chance (not-null) 
	}
}
// ReSharper restore InconsistentNaming
