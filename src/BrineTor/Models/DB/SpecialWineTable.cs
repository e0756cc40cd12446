/*
 * Extends Structure with one extra column, cooldown_period, and passes each typed setter call to
 * the base before handling its own field. SetInt therefore fills StructureId, SizeX and SizeZ
 * through Structure, then CooldownPeriod here. Every other setter only forwards.
 */
using EvdaFen.Data;
using System;
using SQLite;
namespace BrineTor.Models.DB
{
	public class SpecialWineTable : Structure, IDataAccessObject, IDataSetter
	{
		[SQLite.Column("cooldown_period")]
		public int CooldownPeriod { get; set ; }
		

		/// <summary>
		/// Special Wine Table
		/// </summary>
		public SpecialWineTable() { }

		public override void SetInt(string columnName, int value)
		{
			// The base call runs first for every name. "CooldownPeriod" matches none of the base
			// cases, so the base leaves it alone and the local switch assigns it. For example,
			// SetInt("CooldownPeriod", 300) sets only CooldownPeriod, to 300.
			base.SetInt(columnName, value);
			switch (columnName)
			{
				case nameof(CooldownPeriod):
					CooldownPeriod = value;
					break;
			}
		}

		public override void SetFloat(string columnName, float value)
		{
			base.SetFloat(columnName, value);
		}

		public override void SetDouble(string columnName, double value)
		{
			base.SetDouble(columnName, value);
		}

		public override void SetBool(string columnName, bool value)
		{
			base.SetBool(columnName, value);
		}

		public override void SetString(string columnName, string value)
		{
			base.SetString(columnName, value);
		}

		public override void SetDateTime(string columnName, DateTime value)
		{
			base.SetDateTime(columnName, value);
		}

		public override void SetByte(string columnName, Byte value)
		{
			base.SetByte(columnName, value);
		}

		public override void SetSByte(string columnName, SByte value)
		{
			base.SetSByte(columnName, value);
		}

		public override void SetInt16(string columnName, Int16 value)
		{
			base.SetInt16(columnName, value);
		}

		public override void SetUInt16(string columnName, UInt16 value)
		{
			base.SetUInt16(columnName, value);
		}

		public override void SetUInt32(string columnName, UInt32 value)
		{
			base.SetUInt32(columnName, value);
		}

		public override void SetLong(string columnName, Int64 value)
		{
			base.SetLong(columnName, value);
		}

		public override void SetDecimal(string columnName, Decimal value)
		{
			base.SetDecimal(columnName, value);
		}

		public override void SetByteArray(string columnName, Byte[] value)
		{
			base.SetByteArray(columnName, value);
		}
	}
}
