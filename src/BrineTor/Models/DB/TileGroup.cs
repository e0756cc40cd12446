using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the tile_group table.
    /// </summary>
    [global::SQLite.Table("tile_group")]
    public class TileGroup : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the tile_group_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("tile_group_id")]
	public int TileGroupId { get; set; }
	
	/// <summary>
	/// Gets or sets the unlock_level.
	/// </summary>
	[global::SQLite.Column("unlock_level")]
	public int UnlockLevel { get; set; }
	
	/// <summary>
	/// Gets or sets the available.
	/// </summary>
	[global::SQLite.Column("available")]
	public bool Available { get; set; }
	
	/// <summary>
	/// Gets or sets the unlock_coin.
	/// </summary>
	[global::SQLite.Column("unlock_coin")]
	public int UnlockCoin { get; set; }
	
	/// <summary>
	/// Gets or sets the earn_xp.
	/// </summary>
	[global::SQLite.Column("earn_xp")]
	public int EarnXp { get; set; }
	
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
	/// Gets or sets whether the tile group shows: next to a user tile group; worked out, not stored.
	/// </summary>
	[global::SQLite.Ignore]
	public bool Visible { get; set; }

	#region IDataSetter
	/// <summary>
	/// Keys are property names such as "TileGroupId", not column names, and a null or unknown name
	/// is ignored. TileGroupId is settable here even though it is the auto-increment key, so a
	/// caller can overwrite it.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "TileGroupId":
		TileGroupId = value;
		break;
	      case "UnlockLevel":
		UnlockLevel = value;
		break;
	      case "UnlockCoin":
		UnlockCoin = value;
		break;
	      case "EarnXp":
		EarnXp = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// PositionX and PositionZ are the only floats. There is no Y, so the position is a point on
	/// the X-Z plane.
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
	/// Doubles are dropped, so a double sent for PositionX never reaches the float property.
	/// </summary>
	public virtual void SetDouble (string columnName, double value)
	{
	}

	/// <summary>
	/// Visible is never set here because it carries the Ignore attribute. It stays false after a
	/// load until other code sets it.
	/// </summary>
	public virtual void SetBool (string columnName, bool value)
	{
	      switch (columnName) {
	      case "Available":
		Available = value;
		break;
	      default:
		break;
	      }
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
