/*
 * Maps one row of the item_reward table: what kind of reward it is, the item and amount granted, a
 * reference id and an XP figure. sqlite-net reads and writes the row through the attributes. The
 * name-based setters fill the same properties when the caller passes the C# property name, and
 * they ignore any name they do not know.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("item_reward")]
	public class ItemReward : IDataAccessObject
	{
		/// <summary>
		/// SQLite assigns this auto-incremented key when a new row is inserted.
		/// </summary>
		[Column ("item_reward_id"), PrimaryKey, AutoIncrement]
		public int ItemRewardId { get; set; }
		[Column ("type"), Indexed]
		public string Type { get; set; }
		/// <summary>
		/// Stored as a plain int. The class applies no rule to it, and SetInt fills it only under
		/// the name "LevelUpXp".
		/// </summary>
		[Column ("level_up_xp")]
		public int LevelUpXp { get; set; }
		[Column ("reference_id")]
		public int ReferenceId { get; set; }
		[Column ("item_id"), Indexed]
		public int ItemId { get; set; }
		[Column ("quantity")]
		public int Quantity { get; set; }

		#region ()IDataSetter implementation
		public virtual void SetInt (string columnName, int value)
		{
			// Five of the six properties are ints and are set here. For example, SetInt("ItemId",
			// 12) sets ItemId to 12. Type is the one property not handled here, because it is a
			// string.
			switch (columnName) {
			case "ItemRewardId":
				this.ItemRewardId = value;
				break;
			case "LevelUpXp":
				this.LevelUpXp = value;
				break;
			case "ReferenceId":
				this.ReferenceId = value;
				break;
			case "ItemId":
				this.ItemId = value;
				break;
			case "Quantity":
				this.Quantity = value;
				break;
			}
		}

		/// <summary>
		/// This setter and the other empty ones have no matching properties, so every call to them
		/// is dropped.
		/// </summary>
		public virtual void SetFloat (string columnName, float value)
		{
		}

		public virtual void SetDouble (string columnName, double value)
		{
		}

		public virtual void SetBool (string columnName, bool value)
		{
		}

		public virtual void SetString (string columnName, string value)
		{
			// Type is the only string property. A null value is assigned as given, without any
			// check.
			switch (columnName) {
			case "Type":
				this.Type = value;
				break;
			}
		}

		public virtual void SetDateTime (string columnName, DateTime value)
		{
		}

		public virtual void SetByte (string columnName, byte value)
		{
		}

		public virtual void SetSByte (string columnName, sbyte value)
		{
		}

		public virtual void SetInt16 (string columnName, Int16 value)
		{
		}

		public virtual void SetUInt16 (string columnName, UInt16 value)
		{
		}

		public virtual void SetUInt32 (string columnName, UInt32 value)
		{
		}

		public virtual void SetLong (string columnName, Int64 value)
		{
		}

		public virtual void SetDecimal (string columnName, decimal value)
		{
		}

		public virtual void SetByteArray (string columnName, byte[] value)
		{
		}
		#endregion
	}
}
