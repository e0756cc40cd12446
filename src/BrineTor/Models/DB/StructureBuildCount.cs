using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the structure_build_count table.
    /// </summary>
    [global::SQLite.Table("structure_build_count")]
    public class StructureBuildCount : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the structure_id.
	/// </summary>
	[global::SQLite.Column("structure_id")]
	[global::SQLite.Indexed]
	public int StructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the count.
	/// </summary>
	[global::SQLite.Column("count")]
	public int Count { get; set; }
	
	/// <summary>
	/// Gets or sets the unlock_level.
	/// </summary>
	[global::SQLite.Column("unlock_level")]
	public int UnlockLevel { get; set; }
	
	/// <summary>
	/// Gets or sets the build_coin.
	/// </summary>
	[global::SQLite.Column("build_coin")]
	public int BuildCoin { get; set; }
	
	/// <summary>
	/// Gets or sets the build_gem.
	/// </summary>
	[global::SQLite.Column("build_gem")]
	public int BuildGem { get; set; }
	
	/// <summary>
	/// Gets or sets the build_period.
	/// </summary>
	[global::SQLite.Column("build_period")]
	public int BuildPeriod { get; set; }
	
	/// <summary>
	/// Gets or sets the earn_xp.
	/// </summary>
	[global::SQLite.Column("earn_xp")]
	public int EarnXp { get; set; }

	#region IDataSetter
	/// <summary>
	/// Every column in this table is an integer, so only this setter assigns anything. The cases
	/// use property names, not column names.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "StructureId":
		StructureId = value;
		break;
	      case "Count":
		Count = value;
		break;
	      case "UnlockLevel":
		UnlockLevel = value;
		break;
	      case "BuildCoin":
		BuildCoin = value;
		break;
	      case "BuildGem":
		BuildGem = value;
		break;
	      case "BuildPeriod":
		BuildPeriod = value;
		break;
	      case "EarnXp":
		EarnXp = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// There are no float columns here, so the value is dropped.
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
	/// There are no text columns here, so the value is dropped.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	}

	/// <summary>
	/// There are no date columns here; the call does nothing.
	/// </summary>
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
