/*
 * Maps one row of user_structure_spot, which links a user_structure_id and a user_character_id to
 * a spot number; both ids are indexed for lookups. A loader fills an instance through the typed
 * IDataSetter methods by property name. Every column here is an int, so SetInt is the only setter
 * that stores anything.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_structure_spot table.
    /// </summary>
    [global::SQLite.Table("user_structure_spot")]
    public class UserStructureSpot : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_structure_spot_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_structure_spot_id")]
	public int UserStructureSpotId { get; set; }
	
	/// <summary>
	/// Gets or sets the user_structure_id.
	/// </summary>
	[global::SQLite.Column("user_structure_id")]
	[global::SQLite.Indexed]
	public int UserStructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the spot.
	/// </summary>
	[global::SQLite.Column("spot")]
	public int Spot { get; set; }
	
	/// <summary>
	/// Gets or sets the user_character_id.
	/// </summary>
	[global::SQLite.Column("user_character_id")]
	[global::SQLite.Indexed]
	public int UserCharacterId { get; set; }

	#region IDataSetter
	public virtual void SetInt (string columnName, int value)
	{
	      // Names are matched as C# property names, so a value for the column user_character_id
	      // must arrive as "UserCharacterId" to be stored; the snake_case column name matches no
	      // case.
	      switch (columnName) {
	      case "UserStructureSpotId":
		UserStructureSpotId = value;
		break;
	      case "UserStructureId":
		UserStructureId = value;
		break;
	      case "Spot":
		Spot = value;
		break;
	      case "UserCharacterId":
		UserCharacterId = value;
		break;
	      default:
		break;
	      }
	}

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
	/// An int column delivered through any other typed setter, such as SetLong, is silently
	/// discarded because those bodies are empty, so the loader must call SetInt for all four
	/// columns.
	/// </summary>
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
