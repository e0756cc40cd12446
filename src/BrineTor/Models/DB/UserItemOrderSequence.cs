/*
 * Maps rows of the user_item_order_sequence table, whose order_type column is indexed, onto this
 * object through SQLite attributes, and accepts single values through IDataSetter methods keyed by
 * property name. Only the int and string setters store anything; every other setter body is empty,
 * so values of those types are discarded whatever name they carry.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_item_order_sequence table.
    /// </summary>
    [global::SQLite.Table("user_item_order_sequence")]
    public class UserItemOrderSequence : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_item_order_sequence_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_item_order_sequence_id")]
	public int UserItemOrderSequenceId { get; set; }
	
	/// <summary>
	/// Gets or sets the order_type.
	/// </summary>
	[global::SQLite.Column("order_type")]
	[global::SQLite.Indexed]
	public string OrderType { get; set; }
	
	/// <summary>
	/// Gets or sets the count.
	/// </summary>
	[global::SQLite.Column("count")]
	public int Count { get; set; }

	#region IDataSetter
	/// <summary>
	/// Both the id and Count take ints here; the switch is case-sensitive, so the key must be
	/// spelled exactly "Count", and any other name leaves the object unchanged.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserItemOrderSequenceId":
		UserItemOrderSequenceId = value;
		break;
	      case "Count":
		Count = value;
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
	/// OrderType is the only string property; a null value is stored as null without a check.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "OrderType":
		OrderType = value;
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
