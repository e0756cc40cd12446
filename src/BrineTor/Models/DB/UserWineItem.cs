/*
 * Maps one row of user_wine_item: an item_id with a quality and a haggle_time, tied to an indexed
 * user_structure_id, under an auto-incremented key. Every property is an int, so a loader fills
 * the object only through SetInt, giving each value under its C# property name. The other typed
 * IDataSetter methods accept their input and drop it.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_wine_item table.
    /// </summary>
    [global::SQLite.Table("user_wine_item")]
    public class UserWineItem : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_wine_item_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_wine_item_id")]
	public int UserWineItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the user_structure_id.
	/// </summary>
	[global::SQLite.Column("user_structure_id")]
	[global::SQLite.Indexed]
	public int UserStructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the item_id.
	/// </summary>
	[global::SQLite.Column("item_id")]
	public int ItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the quality.
	/// </summary>
	[global::SQLite.Column("quality")]
	public int Quality { get; set; }
	
	/// <summary>
	/// Gets or sets the haggle_time.
	/// </summary>
	[global::SQLite.Column("haggle_time")]
	public int HaggleTime { get; set; }

	#region IDataSetter
	public virtual void SetInt (string columnName, int value)
	{
	      // Example: SetInt("Quality", 4) stores 4 in Quality, while SetInt("quality", 4) uses the
	      // column name, matches no case and leaves Quality unchanged.
	      switch (columnName) {
	      case "UserWineItemId":
		UserWineItemId = value;
		break;
	      case "UserStructureId":
		UserStructureId = value;
		break;
	      case "ItemId":
		ItemId = value;
		break;
	      case "Quality":
		Quality = value;
		break;
	      case "HaggleTime":
		HaggleTime = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// A quality or haggle time delivered as a float, or as a long to the setters below, is
	/// discarded here, so callers must convert it to int first.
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
