using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_character table.
    /// </summary>
    [global::SQLite.Table("user_character")]
    public class UserCharacter : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_character_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_character_id")]
	public int UserCharacterId { get; set; }
	
	/// <summary>
	/// Gets or sets the character_id.
	/// </summary>
	[global::SQLite.Column("character_id")]
	[global::SQLite.Indexed]
	public int CharacterId { get; set; }
	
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
	public float Rotation { get; set; }
	
	/// <summary>
	/// Gets or sets the action_type.
	/// </summary>
	[global::SQLite.Column("action_type")]
	public string ActionType { get; set; }
	
	/// <summary>
	/// Gets or sets the action_user_structure_id.
	/// </summary>
	[global::SQLite.Column("action_user_structure_id")]
	public int ActionUserStructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the remain_structure_time.
	/// </summary>
	[global::SQLite.Column("remain_structure_time")]
	public int RemainStructureTime { get; set; }
	
	/// <summary>
	/// Gets or sets the remain_staying_time.
	/// </summary>
	[global::SQLite.Column("remain_staying_time")]
	public int RemainStayingTime { get; set; }
	
	/// <summary>
	/// Gets or sets the remain_refresh_time.
	/// </summary>
	[global::SQLite.Column("remain_refresh_time")]
	public int RemainRefreshTime { get; set; }
	
	/// <summary>
	/// Gets or sets the has_desire_item.
	/// </summary>
	[global::SQLite.Column("has_desire_item")]
	public bool HasDesireItem { get; set; }
	
	/// <summary>
	/// Gets or sets the desire_item_id.
	/// </summary>
	[global::SQLite.Column("desire_item_id")]
	public int DesireItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the desire_item_quantity.
	/// </summary>
	[global::SQLite.Column("desire_item_quantity")]
	public int DesireItemQuantity { get; set; }
	
	/// <summary>
	/// Gets or sets the earn_item_id.
	/// </summary>
	[global::SQLite.Column("earn_item_id")]
	public int EarnItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the desire_facility_id.
	/// </summary>
	[global::SQLite.Column("desire_facility_id")]
	public int DesireFacilityId { get; set; }
	
	/// <summary>
	/// Gets or sets the desire_facility_state.
	/// </summary>
	[global::SQLite.Column("desire_facility_state")]
	public string DesireFacilityState { get; set; }
	
	/// <summary>
	/// Gets or sets the desire_serving_spot_id.
	/// </summary>
	[global::SQLite.Column("desire_serving_spot_id")]
	public int DesireServingSpotId { get; set; }
	
	/// <summary>
	/// Gets or sets the desire_serving_spot_state.
	/// </summary>
	[global::SQLite.Column("desire_serving_spot_state")]
	public string DesireServingSpotState { get; set; }

	#region IDataSetter
	/// <summary>
	/// Eleven int columns arrive here by property name. Positions and Rotation go through SetFloat
	/// and HasDesireItem through SetBool, so an int sent for those is dropped.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserCharacterId":
		UserCharacterId = value;
		break;
	      case "CharacterId":
		CharacterId = value;
		break;
	      case "ActionUserStructureId":
		ActionUserStructureId = value;
		break;
	      case "RemainStructureTime":
		RemainStructureTime = value;
		break;
	      case "RemainStayingTime":
		RemainStayingTime = value;
		break;
	      case "RemainRefreshTime":
		RemainRefreshTime = value;
		break;
	      case "DesireItemId":
		DesireItemId = value;
		break;
	      case "DesireItemQuantity":
		DesireItemQuantity = value;
		break;
	      case "EarnItemId":
		EarnItemId = value;
		break;
	      case "DesireFacilityId":
		DesireFacilityId = value;
		break;
	      case "DesireServingSpotId":
		DesireServingSpotId = value;
		break;
	      // A name with no case, including a column name like "desire_item_id", is ignored, and
	      // the field keeps its prior value.
	      default:
		break;
	      }
	}

	/// <summary>
	/// PositionX, PositionZ and Rotation are the only floats. There is no Y, so the position lies
	/// on the X-Z plane.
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
	      case "Rotation":
		Rotation = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// Doubles are dropped, so a position sent as a double never reaches the float properties.
	/// </summary>
	public virtual void SetDouble (string columnName, double value)
	{
	}

	/// <summary>
	/// HasDesireItem is set on its own. Nothing here ties it to DesireItemId or DesireItemQuantity,
	/// so those keep their values even when it is false.
	/// </summary>
	public virtual void SetBool (string columnName, bool value)
	{
	      switch (columnName) {
	      case "HasDesireItem":
		HasDesireItem = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// The action and state fields are plain strings. Null or unexpected text is stored unchecked.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "ActionType":
		ActionType = value;
		break;
	      case "DesireFacilityState":
		DesireFacilityState = value;
		break;
	      case "DesireServingSpotState":
		DesireServingSpotState = value;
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
