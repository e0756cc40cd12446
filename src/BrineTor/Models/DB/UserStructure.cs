using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_structure table.
    /// </summary>
    [global::SQLite.Table("user_structure")]
    public class UserStructure : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_structure_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_structure_id")]
	public int UserStructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the structure_id.
	/// </summary>
	[global::SQLite.Column("structure_id")]
	[global::SQLite.Indexed]
	public int StructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the position_x.
	/// </summary>
	[global::SQLite.Column("position_x")]
	public float PositionX { get; set; }
	
	/// <summary>
	/// Gets or sets the position_z.
	/// </summary>
	[global::SQLite.Column("position_z")]
	public float PositionZ { get; set; }
	
	/// <summary>
	/// Gets or sets the rotation.
	/// </summary>
	[global::SQLite.Column("rotation")]
	public int Rotation { get; set; }
	
	/// <summary>
	/// Gets or sets the rating.
	/// </summary>
	[global::SQLite.Column("rating")]
	public int Rating { get; set; }
	
	/// <summary>
	/// Gets or sets the action_type.
	/// </summary>
	[global::SQLite.Column("action_type")]
	public string ActionType { get; set; }
	
	/// <summary>
	/// Gets or sets the remain_action_time.
	/// </summary>
	[global::SQLite.Column("remain_action_time")]
	public int RemainActionTime { get; set; }
	
	/// <summary>
	/// Gets or sets the total_action_time.
	/// </summary>
	[global::SQLite.Column("total_action_time")]
	public int TotalActionTime { get; set; }
	
	/// <summary>
	/// Gets or sets the discover_character_id.
	/// </summary>
	[global::SQLite.Column("discover_character_id")]
	public int DiscoverCharacterId { get; set; }
	
	/// <summary>
	/// Gets or sets the facility_event_id.
	/// </summary>
	[global::SQLite.Column("facility_event_id")]
	public int FacilityEventId { get; set; }
	
	/// <summary>
	/// Gets or sets the action_args.
	/// </summary>
	[global::SQLite.Column("action_args")]
	public string ActionArgs { get; set; }
	
	/// <summary>
	/// Gets or sets the action_end_timestamp.
	/// </summary>
	[global::SQLite.Column("action_end_timestamp")]
	public DateTime ActionEndTimestamp { get; set; }
	
	/// <summary>
	/// Gets or sets the notification_id.
	/// </summary>
	[global::SQLite.Column("notification_id")]
	public Guid NotificationId { get; set; }

	#region IDataSetter
	/// <summary>
	/// Handles the eight int properties by C# property name. PositionX and PositionZ are floats and
	/// only go through SetFloat, so passing them here is ignored.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserStructureId":
		UserStructureId = value;
		break;
	      case "StructureId":
		StructureId = value;
		break;
	      case "Rotation":
		Rotation = value;
		break;
	      case "Rating":
		Rating = value;
		break;
	      // RemainActionTime and TotalActionTime are set independently, and nothing here checks
	      // that the remaining time stays within the total.
	      case "RemainActionTime":
		RemainActionTime = value;
		break;
	      case "TotalActionTime":
		TotalActionTime = value;
		break;
	      case "DiscoverCharacterId":
		DiscoverCharacterId = value;
		break;
	      case "FacilityEventId":
		FacilityEventId = value;
		break;
	      // Unknown names, including SQL names such as "structure_id", fall through without error.
	      default:
		break;
	      }
	}

	/// <summary>
	/// Handles only the two position axes. Each is set independently, so setting PositionX leaves
	/// PositionZ as it was.
	/// </summary>
	public virtual void SetFloat (string columnName, float value)
	{
	      switch (columnName) {
	      case "PositionX":
		PositionX = value;
		break;
	      case "PositionZ":
		PositionZ = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// Empty: no double property exists on this class, so position values must be passed as float.
	/// </summary>
	public virtual void SetDouble (string columnName, double value)
	{
	}

	public virtual void SetBool (string columnName, bool value)
	{
	}

	/// <summary>
	/// ActionType and ActionArgs are separate strings. Setting one leaves the other unchanged, and
	/// null is stored as given.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "ActionType":
		ActionType = value;
		break;
	      case "ActionArgs":
		ActionArgs = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// ActionEndTimestamp keeps the DateTime exactly as passed, and nothing here converts its kind
	/// or time zone.
	/// </summary>
	public virtual void SetDateTime (string columnName, DateTime value)
	{
	      switch (columnName) {
	      case "ActionEndTimestamp":
		ActionEndTimestamp = value;
		break;
	      default:
		break;
	      }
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
