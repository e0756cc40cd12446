/*
 * Maps one row of the user_order_board_item table, linking an item id and quantity to a parent row
 * through the indexed user_order_board_record_id column. SQLite attributes drive the mapping, and
 * IDataSetter lets values be set one at a time by property name; all four properties are ints, so
 * only SetInt stores anything.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_order_board_item table.
    /// </summary>
    [global::SQLite.Table("user_order_board_item")]
    public class UserOrderBoardItem : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_board_order_item_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_board_order_item_id")]
	public int UserBoardOrderItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the user_order_board_record_id.
	/// </summary>
	[global::SQLite.Column("user_order_board_record_id")]
	[global::SQLite.Indexed]
	public int UserOrderBoardRecordId { get; set; }
	
	/// <summary>
	/// Gets or sets the item_id.
	/// </summary>
	[global::SQLite.Column("item_id")]
	public int ItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the quantity.
	/// </summary>
	[global::SQLite.Column("quantity")]
	public int Quantity { get; set; }

	#region IDataSetter
	/// <summary>
	/// Keys follow the property spelling, so the primary key is "UserBoardOrderItemId", with Board
	/// before Order, while the parent link is "UserOrderBoardRecordId"; a name with those words in
	/// the other order reaches the default branch and is dropped.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserBoardOrderItemId":
		UserBoardOrderItemId = value;
		break;
	      case "UserOrderBoardRecordId":
		UserOrderBoardRecordId = value;
		break;
	      case "ItemId":
		ItemId = value;
		break;
	      case "Quantity":
		Quantity = value;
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
	/// No string property exists, so this and every other non-int setter does nothing.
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
