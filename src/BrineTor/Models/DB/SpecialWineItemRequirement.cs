/*
 * Holds one row of special_wine_item_requirement: an ItemId and a Quantity tied to a
 * SpecialWineItemId, plus an IsHidden flag. The typed setters copy values by property name. SetInt
 * handles the two ids, the row key and Quantity, and SetBool handles IsHidden. Every other setter
 * discards its argument.
 */
using EvdaFen.Data;
using System;
using SQLite;
namespace BrineTor.Models.DB
{
	[SQLite.Table("special_wine_item_requirement")]
	public class SpecialWineItemRequirement : IDataAccessObject, IDataSetter
	{
		[PrimaryKey, SQLite.Column("special_wine_item_requirement_id"), AutoIncrement]
		public int SpecialWineItemRequirementId { get; set ; }
		
		/// <summary>
		/// Indexed without Unique, so several requirement rows may share one SpecialWineItemId,
		/// each with its own generated key.
		/// </summary>
		[Indexed, SQLite.Column("special_wine_item_id")]
		public int SpecialWineItemId { get; set ; }
		
		[Indexed, SQLite.Column("item_id")]
		public int ItemId { get; set ; }
		
		[SQLite.Column("quantity")]
		public int Quantity { get; set ; }
		
		[SQLite.Column("is_hidden")]
		public bool IsHidden { get; set ; }
		

		/// <summary>
		/// Special Wine Item Requirement
		/// </summary>
		public SpecialWineItemRequirement() { }

		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case nameof(SpecialWineItemRequirementId):
					SpecialWineItemRequirementId = value;
					break;
				case nameof(SpecialWineItemId):
					SpecialWineItemId = value;
					break;
				case nameof(ItemId):
					ItemId = value;
					break;
				case nameof(Quantity):
					Quantity = value;
					break;
			}
		}

		public virtual void SetFloat(string columnName, float value)
		{
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

		/// <summary>
		/// IsHidden is reachable only here, so a 0 or 1 sent through SetInt under "IsHidden"
		/// matches no case and leaves the flag unchanged.
		/// </summary>
		public virtual void SetBool(string columnName, bool value)
		{
			switch (columnName)
			{
				case nameof(IsHidden):
					IsHidden = value;
					break;
			}
		}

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
