/*
 * Maps a row of the user_drop_chance_zone table, a zone type with a count, and accepts values by
 * property name through typed setters. Only SetInt and SetString write anything: the id and Count
 * go through SetInt, and ZoneType goes through SetString.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_drop_chance_zone table.
    /// </summary>
    [global::SQLite.Table("user_drop_chance_zone")]
    public class UserDropChanceZone : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_drop_chance_zone_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_drop_chance_zone_id")]
	public int UserDropChanceZoneId { get; set; }
	
	/// <summary>
	/// Gets or sets the zone_type.
	/// </summary>
	[global::SQLite.Column("zone_type")]
	[global::SQLite.Indexed]
	public string ZoneType { get; set; }
	
	/// <summary>
	/// Gets or sets the count.
	/// </summary>
	[global::SQLite.Column("count")]
	public int Count { get; set; }

	#region IDataSetter
	public virtual void SetInt (string columnName, int value)
	{
	      // Matching is exact and case-sensitive on the property name, so "Count" sets the count
	      // while "count", the SQL column name, goes to the default branch and is ignored.
	      switch (columnName) {
	      case "UserDropChanceZoneId":
		UserDropChanceZoneId = value;
		break;
	      case "Count":
		Count = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// No float, bool, date or other such property exists here, so this setter and the empty ones
	/// after it accept a value and keep nothing.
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
	      // A ZoneType passed as an int would go to SetInt and be dropped, since that switch has
	      // no ZoneType case.
	      switch (columnName) {
	      case "ZoneType":
		ZoneType = value;
		break;
	      default:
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

	public virtual void SetInt16 (string columnName, short value)
	{
	}

	public virtual void SetUInt16 (string columnName, ushort value)
	{
	}

	public virtual void SetUInt32 (string columnName, uint value)
	{
	}

	public virtual void SetLong (string columnName, long value)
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
