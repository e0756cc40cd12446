using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the vehicle table.
    /// </summary>
    [global::SQLite.Table("vehicle")]
    public class Vehicle : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the vehicle_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("vehicle_id")]
	public int VehicleId { get; set; }
	
	/// <summary>
	/// Gets or sets the vehicle_type.
	/// </summary>
	[global::SQLite.Column("vehicle_type")]
	[global::SQLite.Indexed]
	public string VehicleType { get; set; }
	
	/// <summary>
	/// Gets or sets the require_structure_id.
	/// </summary>
	[global::SQLite.Column("require_structure_id")]
	public int RequireStructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the icon_path.
	/// </summary>
	[global::SQLite.Column("icon_path")]
	public string IconPath { get; set; }
	
	/// <summary>
	/// Gets or sets the bundle_name.
	/// </summary>
	[global::SQLite.Column("bundle_name")]
	public string BundleName { get; set; }
	
	/// <summary>
	/// Gets or sets the prefab_path.
	/// </summary>
	[global::SQLite.Column("prefab_path")]
	public string PrefabPath { get; set; }

	#region IDataSetter
	/// <summary>
	/// Only the two int columns are set here. VehicleType and the three path columns are strings
	/// and must come through SetString. A name sent to the wrong typed setter is ignored silently.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "VehicleId":
		VehicleId = value;
		break;
	      case "RequireStructureId":
		RequireStructureId = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// The table has no float, double, bool, date or byte columns, so these setters drop their
	/// values.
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
	/// Values are stored exactly as given, with no trimming or checks, and null is stored as null.
	/// Unknown names are ignored, the same as in SetInt.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "VehicleType":
		VehicleType = value;
		break;
	      case "IconPath":
		IconPath = value;
		break;
	      case "BundleName":
		BundleName = value;
		break;
	      case "PrefabPath":
		PrefabPath = value;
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
