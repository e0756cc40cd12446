/*
 * Maps one row of the map table, holding only a map id and a map name. The class has no using
 * directive for SQLite, so each attribute is written with its full SQLite name. The name-based
 * setters fill MapId through SetInt and MapName through SetString, and ignore everything else.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
	[SQLite.Table("map")]
	public class Map : EvdaFen.Data.IDataAccessObject
	{
		/// <summary>
		/// The order of AutoIncrement and PrimaryKey in the attribute list has no effect. SQLite
		/// assigns the id on insert.
		/// </summary>
		[SQLite.Column("map_id"), SQLite.AutoIncrement, SQLite.PrimaryKey]
		public int MapId { get; set; }
		[SQLite.Column("map_name")]
		public string MapName { get; set; }

		#region IDataSetter implementation
		public virtual void SetInt (string columnName, int value)
		{
			// SetInt("MapId", 7) sets MapId to 7. Any other name, including "map_id", is ignored.
			switch (columnName) {
			case "MapId":
				this.MapId = value;
				break;
			}
		}

		/// <summary>
		/// There are no float or other typed properties, so this setter and the similar empty ones
		/// discard their input.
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
			// MapName is the only string property. A null value is assigned unchanged.
			switch (columnName) {
			case "MapName":
				this.MapName = value;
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
