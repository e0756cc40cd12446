/*
 * Holds the per-level tuning values in the level_config table, one row per level, with 14 int
 * columns. These cover the XP needed to level up, coin and gem earnings, train timing, effort,
 * quantity and cart limits for raw and crafted items, and a guest order limit. Every property is
 * an int, so SetInt is the only name-based setter that fills anything. The string and other typed
 * setters are empty.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("level_config")]
	public class LevelConfig : IDataAccessObject
	{
		/// <summary>
		/// Level is both the primary key and AutoIncrement. A row inserted without a level gets the
		/// next number from SQLite, and an explicitly set level is the key that gets stored.
		/// </summary>
		[Column ("level"), PrimaryKey, AutoIncrement]
		public int Level { get; set; }
		[Column ("level_up_xp")]
		public int LevelUpXp { get; set; }
		[Column ("earn_coin")]
		public int EarnCoin { get; set; }
		[Column ("earn_gem")]
		public int EarnGem { get; set; }
		/// <summary>
		/// The class does not enforce any order between TrainMinTime and TrainMaxTime. Each value
		/// is stored exactly as given.
		/// </summary>
		[Column ("train_min_time")]
		public int TrainMinTime { get; set; }
		[Column ("train_max_time")]
		public int TrainMaxTime { get; set; }
		[Column ("train_raw_item_effort_value")]
		public int TrainRawItemEffortValue { get; set; }
		[Column ("train_raw_item_max_quantity")]
		public int TrainRawItemMaxQuantity { get; set; }
		/// <summary>
		/// The raw-item fields here and the craft-item fields below come in matching triples of
		/// effort value, maximum quantity and cart. Each field is filled separately by name.
		/// </summary>
		[Column ("train_raw_item_cart")]
		public int TrainRawItemCart { get; set; }
		[Column ("train_craft_item_effort_value")]
		public int TrainCraftItemEffortValue { get; set; }
		[Column ("train_craft_item_max_quantity")]
		public int TrainCraftItemMaxQuantity { get; set; }
		[Column ("train_craft_item_cart")]
		public int TrainCraftItemCart { get; set; }
		[Column ("train_session_reset_time")]
		public int TrainSessionResetTime { get; set; }
		[Column ("guest_item_order_max_quantity")]
		public int GuestItemOrderMaxQuantity { get; set; }

		#region ()IDataSetter implementation
		public virtual void SetInt (string columnName, int value)
		{
			// When you add a column, add both the attributed property and a matching case here.
			// Otherwise anything that loads through SetInt leaves the new property at its default
			// of 0. For example, SetInt("EarnGem", 2) sets EarnGem, while SetInt("earn_gem", 2) is
			// ignored.
			switch (columnName) {
			case "Level":
				this.Level = value;
				break;
			case "LevelUpXp":
				this.LevelUpXp = value;
				break;
			case "EarnCoin":
				this.EarnCoin = value;
				break;
			case "EarnGem":
				this.EarnGem = value;
				break;
			case "TrainMinTime":
				this.TrainMinTime = value;
				break;
			case "TrainMaxTime":
				this.TrainMaxTime = value;
				break;
			case "TrainRawItemEffortValue":
				this.TrainRawItemEffortValue = value;
				break;
			case "TrainRawItemMaxQuantity":
				this.TrainRawItemMaxQuantity = value;
				break;
			case "TrainRawItemCart":
				this.TrainRawItemCart = value;
				break;
			case "TrainCraftItemEffortValue":
				this.TrainCraftItemEffortValue = value;
				break;
			case "TrainCraftItemMaxQuantity":
				this.TrainCraftItemMaxQuantity = value;
				break;
			case "TrainCraftItemCart":
				this.TrainCraftItemCart = value;
				break;
			case "TrainSessionResetTime":
				this.TrainSessionResetTime = value;
				break;
			case "GuestItemOrderMaxQuantity":
				this.GuestItemOrderMaxQuantity = value;
				break;
			}
		}

		/// <summary>
		/// No float properties exist, so any value passed here is discarded.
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

		/// <summary>
		/// The table has no string columns, so every SetString call is dropped regardless of the
		/// name.
		/// </summary>
		public virtual void SetString (string columnName, string value)
		{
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
