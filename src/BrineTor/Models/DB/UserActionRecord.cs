using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_action_record table.
    /// </summary>
    [global::SQLite.Table("user_action_record")]
    public class UserActionRecord : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_action_record_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_action_record_id")]
	public int UserActionRecordId { get; set; }
	
	/// <summary>
	/// Gets or sets the crafted_item_count.
	/// </summary>
	[global::SQLite.Column("crafted_item_count")]
	public int CraftedItemCount { get; set; }
	
	/// <summary>
	/// Gets or sets the resource_collected.
	/// </summary>
	[global::SQLite.Column("resource_collected")]
	public int ResourceCollected { get; set; }
	
	/// <summary>
	/// Gets or sets the coin_spend.
	/// </summary>
	[global::SQLite.Column("coin_spend")]
	public int CoinSpend { get; set; }
	
	/// <summary>
	/// Gets or sets the gem_spend.
	/// </summary>
	[global::SQLite.Column("gem_spend")]
	public int GemSpend { get; set; }
	
	/// <summary>
	/// Gets or sets the payer.
	/// </summary>
	[global::SQLite.Column("payer")]
	public string Payer { get; set; }
	
	/// <summary>
	/// Gets or sets the guest_item_served.
	/// </summary>
	[global::SQLite.Column("guest_item_served")]
	public int GuestItemServed { get; set; }
	
	/// <summary>
	/// Gets or sets the order_board_complete_count.
	/// </summary>
	[global::SQLite.Column("order_board_complete_count")]
	public int OrderBoardCompleteCount { get; set; }
	
	/// <summary>
	/// Gets or sets the serving_spot_count.
	/// </summary>
	[global::SQLite.Column("serving_spot_count")]
	public int ServingSpotCount { get; set; }
	
	/// <summary>
	/// Gets or sets the gem_instant_buy_resource.
	/// </summary>
	[global::SQLite.Column("gem_instant_buy_resource")]
	public int GemInstantBuyResource { get; set; }
	
	/// <summary>
	/// Gets or sets the gem_speedup.
	/// </summary>
	[global::SQLite.Column("gem_speedup")]
	public int GemSpeedup { get; set; }
	
	/// <summary>
	/// Gets or sets the sesstion_time.
	/// </summary>
	[global::SQLite.Column("sesstion_time")]
	public string SesstionTime { get; set; }
	
	/// <summary>
	/// Gets or sets the first_launch_time.
	/// </summary>
	[global::SQLite.Column("first_launch_time")]
	public DateTime FirstLaunchTime { get; set; }
	
	/// <summary>
	/// Gets or sets the slot_unlock.
	/// </summary>
	[global::SQLite.Column("slot_unlock")]
	public int SlotUnlock { get; set; }
	
	/// <summary>
	/// Gets or sets the storage_upgrade.
	/// </summary>
	[global::SQLite.Column("storage_upgrade")]
	public int StorageUpgrade { get; set; }
	
	/// <summary>
	/// Gets or sets the is_sent_second_record.
	/// </summary>
	[global::SQLite.Column("is_sent_second_record")]
	public bool IsSentSecondRecord { get; set; }
	
	/// <summary>
	/// Gets or sets the special_wine_crafted_count.
	/// </summary>
	[global::SQLite.Column("special_wine_crafted_count")]
	public int SpecialWineCraftedCount { get; set; }
	
	/// <summary>
	/// Gets or sets the train_order_complete_count.
	/// </summary>
	[global::SQLite.Column("train_order_complete_count")]
	public int TrainOrderCompleteCount { get; set; }

	#region IDataSetter
	/// <summary>
	/// Fourteen counters arrive here by property name. A label that differs only in case, or a
	/// column name such as "coin_spend", matches nothing, and the counter keeps its old value.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserActionRecordId":
		UserActionRecordId = value;
		break;
	      case "CraftedItemCount":
		CraftedItemCount = value;
		break;
	      case "ResourceCollected":
		ResourceCollected = value;
		break;
	      case "CoinSpend":
		CoinSpend = value;
		break;
	      case "GemSpend":
		GemSpend = value;
		break;
	      case "GuestItemServed":
		GuestItemServed = value;
		break;
	      case "OrderBoardCompleteCount":
		OrderBoardCompleteCount = value;
		break;
	      case "ServingSpotCount":
		ServingSpotCount = value;
		break;
	      case "GemInstantBuyResource":
		GemInstantBuyResource = value;
		break;
	      case "GemSpeedup":
		GemSpeedup = value;
		break;
	      case "SlotUnlock":
		SlotUnlock = value;
		break;
	      case "StorageUpgrade":
		StorageUpgrade = value;
		break;
	      case "SpecialWineCraftedCount":
		SpecialWineCraftedCount = value;
		break;
	      case "TrainOrderCompleteCount":
		TrainOrderCompleteCount = value;
		break;
	      // A miss raises nothing, so a counter whose case label is absent reads zero after a
	      // load.
	      default:
		break;
	      }
	}

	public virtual void SetFloat (string columnName, float value)
	{
	}

	/// <summary>
	/// Doubles are dropped, since none of the counters is floating point.
	/// </summary>
	public virtual void SetDouble (string columnName, double value)
	{
	}

	/// <summary>
	/// IsSentSecondRecord is the only bool, and it stays false when no value arrives.
	/// </summary>
	public virtual void SetBool (string columnName, bool value)
	{
	      switch (columnName) {
	      case "IsSentSecondRecord":
		IsSentSecondRecord = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// "SesstionTime" must keep this spelling to match the property. Correcting only one side would
	/// stop the value being set. It is text, not a DateTime, so no parsing happens here.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "Payer":
		Payer = value;
		break;
	      case "SesstionTime":
		SesstionTime = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// FirstLaunchTime is the only DateTime. If no value arrives, it stays default(DateTime).
	/// </summary>
	public virtual void SetDateTime (string columnName, DateTime value)
	{
	      switch (columnName) {
	      case "FirstLaunchTime":
		FirstLaunchTime = value;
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

	/// <summary>
	/// A long is dropped, not narrowed into an int counter, so counter values have to arrive
	/// through SetInt.
	/// </summary>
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
