/*
 * Holds one row of special_wine_item_config, keyed by ItemId. Each row carries a SpecialItemId, a
 * Haggle value and a chance and leave-reduce pair for each of three star levels. Typed setters
 * fill it by property name: SetInt handles the three int properties, SetFloat handles the six
 * per-star floats, and all other setters ignore their input.
 */
using EvdaFen.Data;
using System;
using SQLite;
namespace BrineTor.Models.DB
{
	[SQLite.Table("special_wine_item_config")]
	public class SpecialWineItemConfig : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// This key has no AutoIncrement, so the item id in the data becomes the row key. Inserting
		/// two rows with the same item id violates the primary key.
		/// </summary>
		[PrimaryKey, SQLite.Column("item_id")]
		public int ItemId { get; set ; }
		
		[Indexed, SQLite.Column("special_item_id")]
		public int SpecialItemId { get; set ; }
		
		[SQLite.Column("haggle")]
		public int Haggle { get; set ; }
		
		/// <summary>
		/// Each star level N has two float columns, StarNChance and StarNLeaveReduce. A further
		/// level would need a new property pair and two new cases in SetFloat.
		/// </summary>
		[SQLite.Column("star1_chance")]
		public float Star1Chance { get; set ; }
		
		[SQLite.Column("star1_leave_reduce")]
		public float Star1LeaveReduce { get; set ; }
		
		[SQLite.Column("star2_chance")]
		public float Star2Chance { get; set ; }
		
		[SQLite.Column("star2_leave_reduce")]
		public float Star2LeaveReduce { get; set ; }
		
		[SQLite.Column("star3_chance")]
		public float Star3Chance { get; set ; }
		
		[SQLite.Column("star3_leave_reduce")]
		public float Star3LeaveReduce { get; set ; }
		

		/// <summary>
		/// Special Wine Item Configuration
		/// </summary>
		public SpecialWineItemConfig() { }

		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case nameof(ItemId):
					ItemId = value;
					break;
				case nameof(SpecialItemId):
					SpecialItemId = value;
					break;
				case nameof(Haggle):
					Haggle = value;
					break;
			}
		}
		/// <summary>
		/// A name such as "Star2Chance" is matched. The column name "star2_chance" falls through
		/// the switch and is ignored.
		/// </summary>
		public virtual void SetFloat(string columnName, float value)
		{
			switch (columnName)
			{
				case nameof(Star1Chance):
					Star1Chance = value;
					break;
				case nameof(Star1LeaveReduce):
					Star1LeaveReduce = value;
					break;
				case nameof(Star2Chance):
					Star2Chance = value;
					break;
				case nameof(Star2LeaveReduce):
					Star2LeaveReduce = value;
					break;
				case nameof(Star3Chance):
					Star3Chance = value;
					break;
				case nameof(Star3LeaveReduce):
					Star3LeaveReduce = value;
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
		/// There are no string columns, so string input is dropped.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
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
