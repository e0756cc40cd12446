/*
 * Maps one row of vehicle_rating: a rating and a spawn_period for a vehicle_id, under an
 * auto-incremented key. vehicle_id has a plain index rather than a unique one, so several rows may
 * share the same vehicle. A loader fills the object through SetInt by property name, and the other
 * typed setters ignore their input.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the vehicle_rating table.
    /// </summary>
    [global::SQLite.Table("vehicle_rating")]
    public class VehicleRating : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the vehicle_rating_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("vehicle_rating_id")]
	public int VehicleRatingId { get; set; }
	
	/// <summary>
	/// Gets or sets the vehicle_id.
	/// </summary>
	[global::SQLite.Column("vehicle_id")]
	[global::SQLite.Indexed]
	public int VehicleId { get; set; }
	
	/// <summary>
	/// Gets or sets the rating.
	/// </summary>
	[global::SQLite.Column("rating")]
	public int Rating { get; set; }
	
	/// <summary>
	/// Gets or sets the spawn_period.
	/// </summary>
	[global::SQLite.Column("spawn_period")]
	public int SpawnPeriod { get; set; }

	#region IDataSetter
	public virtual void SetInt (string columnName, int value)
	{
	      // Values are stored as given, with no check that Rating or SpawnPeriod is positive; an
	      // unknown name leaves all four properties unchanged.
	      switch (columnName) {
	      case "VehicleRatingId":
		VehicleRatingId = value;
		break;
	      case "VehicleId":
		VehicleId = value;
		break;
	      case "Rating":
		Rating = value;
		break;
	      case "SpawnPeriod":
		SpawnPeriod = value;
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
	/// Empty, like the setters that follow, because no property has a non-int type.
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
