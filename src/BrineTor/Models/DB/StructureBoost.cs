using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the structure_boost table.
    /// </summary>
    [global::SQLite.Table("structure_boost")]
    public class StructureBoost : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the structure_boost_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("structure_boost_id")]
	public int StructureBoostId { get; set; }
	
	/// <summary>
	/// Gets or sets the structure_id.
	/// </summary>
	[global::SQLite.Column("structure_id")]
	[global::SQLite.Indexed]
	public int StructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the boost_type.
	/// </summary>
	[global::SQLite.Column("boost_type")]
	public string BoostType { get; set; }
	
	/// <summary>
	/// Gets or sets the boost_count.
	/// </summary>
	[global::SQLite.Column("boost_count")]
	public int BoostCount { get; set; }
	
	/// <summary>
	/// Gets or sets the boost_multiplier.
	/// </summary>
	[global::SQLite.Column("boost_multiplier")]
	public float BoostMultiplier { get; set; }
	
	/// <summary>
	/// Gets or sets the start_boost_rating.
	/// </summary>
	[global::SQLite.Column("start_boost_rating")]
	public int StartBoostRating { get; set; }
	
	/// <summary>
	/// Gets or sets the max_boost_rating.
	/// </summary>
	[global::SQLite.Column("max_boost_rating")]
	public int MaxBoostRating { get; set; }

	#region IDataSetter
	/// <summary>
	/// The cases match property names, not the snake_case column names, so "structure_boost_id"
	/// would be ignored. Unknown names are silently skipped.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "StructureBoostId":
		StructureBoostId = value;
		break;
	      case "StructureId":
		StructureId = value;
		break;
	      case "BoostCount":
		BoostCount = value;
		break;
	      case "StartBoostRating":
		StartBoostRating = value;
		break;
	      case "MaxBoostRating":
		MaxBoostRating = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// BoostMultiplier is the only float column.
	/// </summary>
	public virtual void SetFloat (string columnName, float value)
	{
	      switch (columnName) {
	      case "BoostMultiplier":
		BoostMultiplier = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// This table has no column of this type, so the call is ignored.
	/// </summary>
	public virtual void SetDouble (string columnName, double value)
	{
	}

	/// <summary>
	/// There are no bool columns here; the call is ignored.
	/// </summary>
	public virtual void SetBool (string columnName, bool value)
	{
	}

	/// <summary>
	/// BoostType is the only text column; other names are ignored.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "BoostType":
		BoostType = value;
		break;
	      default:
		break;
	      }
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
