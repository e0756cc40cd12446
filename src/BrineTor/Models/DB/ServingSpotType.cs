/*
 * Maps a row of the serving_spot_type table, linking a structure to a food type under an
 * auto-incremented serving_spot_id. The object is filled by name through the typed setters. SetInt
 * stores the two ids and SetString stores FoodType, while every other setter ignores its input.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the serving_spot_type table.
    /// </summary>
    [global::SQLite.Table("serving_spot_type")]
    public class ServingSpotType : IDataAccessObject
    {
	
	/// <summary>
	/// Gets or sets the serving_spot_id.
	/// </summary>
	[global::SQLite.Column("serving_spot_id")]
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	public int ServingSpotId { get; set; }
	
	/// <summary>
	/// Gets or sets the structure_id.
	/// </summary>
	[global::SQLite.Indexed]
	[global::SQLite.Column("structure_id")]
	public int StructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the food_type.
	/// </summary>
	[global::SQLite.Column("food_type")]
	public string FoodType { get; set; }

	#region IDataSetter
	public virtual void SetInt (string columnName, int value)
	{
	      // Names are compared case-sensitively with the property names. SetInt("StructureId", 4)
	      // sets StructureId to 4, while "structure_id" or any unknown name leaves the object
	      // unchanged.
	      switch (columnName) {
	      case "ServingSpotId":
		ServingSpotId = value;
		break;
	      case "StructureId":
		StructureId = value;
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

	public virtual void SetString (string columnName, string value)
	{
	      // FoodType is stored as given, including null or an empty string. Nothing checks it
	      // against a list of food types.
	      switch (columnName) {
	      case "FoodType":
		this.FoodType = value;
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
