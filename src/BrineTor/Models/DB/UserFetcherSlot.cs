using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_fetcher_slot table.
    /// </summary>
    [global::SQLite.Table("user_fetcher_slot")]
    public class UserFetcherSlot : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_fetcher_slot_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_fetcher_slot_id")]
	public int UserFetcherSlotId { get; set; }
	
	/// <summary>
	/// Gets or sets the user_fetcher_id.
	/// </summary>
	[global::SQLite.Column("user_fetcher_id")]
	[global::SQLite.Indexed]
	public int UserFetcherId { get; set; }
	
	/// <summary>
	/// Gets or sets the slot.
	/// </summary>
	[global::SQLite.Column("slot")]
	public int Slot { get; set; }
	
	/// <summary>
	/// Gets or sets the state.
	/// </summary>
	[global::SQLite.Column("state")]
	public string State { get; set; }
	
	/// <summary>
	/// Gets or sets the request_item_id.
	/// </summary>
	[global::SQLite.Column("request_item_id")]
	public int RequestItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the request_item_quantity.
	/// </summary>
	[global::SQLite.Column("request_item_quantity")]
	public int RequestItemQuantity { get; set; }
	
	/// <summary>
	/// Gets or sets the reward_item_id.
	/// </summary>
	[global::SQLite.Column("reward_item_id")]
	public int RewardItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the reward_item_quantity.
	/// </summary>
	[global::SQLite.Column("reward_item_quantity")]
	public int RewardItemQuantity { get; set; }

	#region IDataSetter
	/// <summary>
	/// Keys are property names, matched exactly. A null, unknown or column-style key such as
	/// "request_item_id" is dropped without error. Repeated calls with the same key keep the last
	/// value.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserFetcherSlotId":
		UserFetcherSlotId = value;
		break;
	      case "UserFetcherId":
		UserFetcherId = value;
		break;
	      case "Slot":
		Slot = value;
		break;
	      // The request and reward pairs are four separate ints, and each id and quantity is
	      // stored on its own. If an id is set but its quantity never is, the quantity stays at
	      // zero.
	      case "RequestItemId":
		RequestItemId = value;
		break;
	      case "RequestItemQuantity":
		RequestItemQuantity = value;
		break;
	      case "RewardItemId":
		RewardItemId = value;
		break;
	      case "RewardItemQuantity":
		RewardItemQuantity = value;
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
	/// State is the only string member and is stored unchanged, including null.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "State":
		State = value;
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
