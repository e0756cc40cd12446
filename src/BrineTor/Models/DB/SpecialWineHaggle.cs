/*
 * Maps one row of the special_wine_haggle table through sqlite-net attributes, and lets a loader
 * fill it one field at a time through typed setters. Each setter switches on the C# property name
 * that nameof yields, such as "CharacterId", not on the snake_case column name in the attribute,
 * so passing "character_id" changes nothing. A name that a setter does not list is ignored without
 * error, and so is every call to a setter with an empty body.
 */
using EvdaFen.Data;
using System;
using SQLite;
namespace BrineTor.Models.DB
{
	[SQLite.Table("special_wine_haggle")]
	public class SpecialWineHaggle : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// AutoIncrement with PrimaryKey makes SQLite generate this id when the row is inserted.
		/// </summary>
		[AutoIncrement, PrimaryKey, SQLite.Column("special_wine_haggle_id")]
		public int SpecialWineHaggleId { get; set ; }
		
		[Indexed, SQLite.Column("character_id")]
		public int CharacterId { get; set ; }
		
		[SQLite.Column("haggle")]
		public int Haggle { get; set ; }
		
		[SQLite.Column("leave_chance")]
		public float LeaveChance { get; set ; }
		
		[Indexed, SQLite.Column("reward_type")]
		public string RewardType { get; set ; }
		
		[Indexed, SQLite.Column("item_id")]
		public int ItemId { get; set ; }
		
		[SQLite.Column("multiplier")]
		public float Multiplier { get; set ; }
		
		[SQLite.Column("item_quantity")]
		public int ItemQuantity { get; set ; }
		

		/// <summary>
		/// Special Wine NPC Haggle Configuration
		/// </summary>
		public SpecialWineHaggle() { }

		public virtual void SetInt(string columnName, int value)
		{
			// Only the five int properties are matched here, and an unknown name leaves the object
			// unchanged.
			switch (columnName)
			{
				case nameof(SpecialWineHaggleId):
					SpecialWineHaggleId = value;
					break;
				case nameof(CharacterId):
					CharacterId = value;
					break;
				case nameof(Haggle):
					Haggle = value;
					break;
				case nameof(ItemId):
					ItemId = value;
					break;
				case nameof(ItemQuantity):
					ItemQuantity = value;
					break;
			}
		}
		/// <summary>
		/// LeaveChance and Multiplier are floats, so a value sent to them through SetDouble is
		/// dropped, because that setter has no cases.
		/// </summary>
		public virtual void SetFloat(string columnName, float value)
		{
			switch (columnName)
			{
				case nameof(LeaveChance):
					LeaveChance = value;
					break;
				case nameof(Multiplier):
					Multiplier = value;
					break;
			}
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

		public virtual void SetBool(string columnName, bool value)
		{
		}

		/// <summary>
		/// RewardType is the only string field, so every other name passed here is ignored.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
			switch (columnName)
			{
				case nameof(RewardType):
					this.RewardType = value;
					break;
			}
		}

		public virtual void SetDateTime(string columnName, DateTime value)
		{
		}


		public virtual void SetByte(string columnName, Byte value)
		{
		}

		public virtual void SetSByte(string columnName, SByte value)
		{
		}

		public virtual void SetInt16(string columnName, Int16 value)
		{
		}

		public virtual void SetUInt16(string columnName, UInt16 value)
		{
		}

		public virtual void SetUInt32(string columnName, UInt32 value)
		{
		}

		public virtual void SetLong(string columnName, Int64 value)
		{
		}

		public virtual void SetDecimal(string columnName, Decimal value)
		{
		}

		public virtual void SetByteArray(string columnName, Byte[] value)
		{
		}
	}
}
