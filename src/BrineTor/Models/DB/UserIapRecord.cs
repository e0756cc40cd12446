/*
 * Maps one row of the user_iap_record table to an object through the SQLite Table, Column,
 * PrimaryKey and AutoIncrement attributes. The IDataSetter methods offer a second way to fill it,
 * pushing in one value at a time and routing each by name to the property of matching type. Names
 * are matched against the C# property names, not the snake_case column names, and any value whose
 * name or type has no match is silently dropped.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_iap_record table.
    /// </summary>
    [global::SQLite.Table("user_iap_record")]
    public class UserIapRecord : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_iap_record_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_iap_record_id")]
	public int UserIapRecordId { get; set; }
	
	/// <summary>
	/// Gets or sets the sku.
	/// </summary>
	[global::SQLite.Column("sku")]
	public string Sku { get; set; }
	
	/// <summary>
	/// Gets or sets the currency_type.
	/// </summary>
	[global::SQLite.Column("currency_type")]
	public string CurrencyType { get; set; }
	
	/// <summary>
	/// Gets or sets the amount.
	/// </summary>
	[global::SQLite.Column("amount")]
	public int Amount { get; set; }
	
	/// <summary>
	/// Gets or sets the purchase_time.
	/// </summary>
	[global::SQLite.Column("purchase_time")]
	public DateTime PurchaseTime { get; set; }

	#region IDataSetter
	/// <summary>
	/// Routes int values, and only UserIapRecordId and Amount accept them; for example
	/// SetInt("Amount", 3) sets Amount to 3, while SetInt("amount", 3) falls to the default branch
	/// and changes nothing.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserIapRecordId":
		UserIapRecordId = value;
		break;
	      case "Amount":
		Amount = value;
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
	      switch (columnName) {
	      case "Sku":
		Sku = value;
		break;
	      case "CurrencyType":
		CurrencyType = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// PurchaseTime is filled only here, as a DateTime; a long or string passed under the same name
	/// to the other setters is ignored.
	/// </summary>
	public virtual void SetDateTime (string columnName, DateTime value)
	{
	      switch (columnName) {
	      case "PurchaseTime":
		PurchaseTime = value;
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
