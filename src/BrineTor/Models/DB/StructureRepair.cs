/*
 * A row of the structure_repair table: the unlock level, coin cost, duration and XP for a repair.
 * The SQLite attributes map each property to its column. The IDataSetter methods let a loader
 * assign a value by property name; only SetInt does anything, since every column here is an int.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the structure_repair table.
    /// </summary>
    [global::SQLite.Table("structure_repair")]
    public class StructureRepair : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the structure_id.
	/// </summary>
	[global::SQLite.Column("structure_id")]
	[global::SQLite.Indexed]
	public int StructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the unlock_level.
	/// </summary>
	[global::SQLite.Column("unlock_level")]
	public int UnlockLevel { get; set; }
	
	/// <summary>
	/// Gets or sets the repair_coin.
	/// </summary>
	[global::SQLite.Column("repair_coin")]
	public int RepairCoin { get; set; }
	
	/// <summary>
	/// Gets or sets the repair_period.
	/// </summary>
	[global::SQLite.Column("repair_period")]
	public int RepairPeriod { get; set; }
	
	/// <summary>
	/// Gets or sets the earn_xp.
	/// </summary>
	[global::SQLite.Column("earn_xp")]
	public int EarnXp { get; set; }

	#region IDataSetter
	/// <summary>
	/// Matches the C# property name, not the column name: "RepairCoin" sets the value, while
	/// "repair_coin" falls to default and is ignored.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "StructureId":
		StructureId = value;
		break;
	      case "UnlockLevel":
		UnlockLevel = value;
		break;
	      case "RepairCoin":
		RepairCoin = value;
		break;
	      case "RepairPeriod":
		RepairPeriod = value;
		break;
	      case "EarnXp":
		EarnXp = value;
		break;
	      // Unknown names are ignored without error, so a misspelled name leaves the property at
	      // its default of 0.
	      default:
		break;
	      }
	}

	/// <summary>
	/// This class has no float, string or other non-int property, so this setter and those below do
	/// nothing. They stay virtual so that a derived row can override them.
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
