using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the special_wine_craft_config table.
    /// </summary>
    [global::SQLite.Table("special_wine_craft_config")]
    public class SpecialWineCraftConfig : IDataAccessObject
    {
	
	/// <summary>
	/// Gets or sets the item_id.
	/// </summary>
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("item_id")]
	public int ItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the craft_period.
	/// </summary>
	/// <remarks>
	/// Time in seconds from when a special wine order is placed to amount of time that you need to fulfill it before you recieve the bonus rewards
	/// </remarks>
	[global::SQLite.Column("craft_period")]
	public int CraftPeriod { get; set; }

	#region IDataSetter
	/// <summary>
	/// ItemId is the primary key but has no AutoIncrement, so it must be supplied before the row is
	/// stored. A CraftPeriod of 3600 gives one hour to fulfil the order for the bonus.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "ItemId":
		ItemId = value;
		break;
	      case "CraftPeriod":
		CraftPeriod = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// The table has only int columns, so this setter and the others below discard every value.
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
