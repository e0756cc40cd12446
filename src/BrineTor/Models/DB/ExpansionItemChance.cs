/*
 * Maps a row of the expansion_item_chance table, which holds one chance value per item. The
 * constructor sets both properties to zero. Only SetInt with "ItemId" and SetFloat with "Chance"
 * assign values.
 */
using System;

using SQLite;
using EvdaFen.Data;


namespace BrineTor.Models.DB
{
	[Table("expansion_item_chance")]
	public class ExpansionItemChance : IDataAccessObject, IDataSetter
	{
		public ExpansionItemChance()
		{
			this.ItemId = 0;
			this.Chance = 0f;
		}

		#region Call Column
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case "ItemId": ItemId = value; break;
			}
		}

		/// <summary>
		/// A chance sent through SetDouble is dropped, because only SetFloat handles "Chance". No
		/// range such as 0 to 1 is enforced.
		/// </summary>
		public virtual void SetFloat(string columnName, float value)
		{
			switch (columnName)
			{
				case "Chance": Chance = value; break;
			}
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

		public virtual void SetBool(string columnName, bool value)
		{
		}

		public virtual void SetString(string columnName, string value)
		{
		}

		public virtual void SetDateTime(string columnName, DateTime value)
		{
		}

		public virtual void SetByte(string columnName, byte value)
		{
		}

		public virtual void SetSByte(string columnName, sbyte value)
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

		public virtual void SetLong(string columnName, long value)
		{
		}

		public virtual void SetDecimal(string columnName, decimal value)
		{
		}

		public virtual void SetByteArray(string columnName, byte[] value)
		{
		}
		#endregion

		#region Columns
		/// <summary>
		/// ItemId is the primary key without AutoIncrement, so callers must supply it, and each
		/// item ID can appear only once in the table.
		/// </summary>
		[PrimaryKey, Column("item_id")]
		public int ItemId { get; set; }

		[Column("chance")]
		public float Chance { get; set; }
		#endregion
	}
}
