using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the session_config table.
    /// </summary>
    [global::SQLite.Table("session_config")]
    public class SessionConfig : IDataAccessObject
    {
	
	/// <summary>
	/// Gets or sets the session.
	/// </summary>
	/// <remarks>
	/// Currently this is always 0, meaning that this table has only one row (a fairly clear violation of NF2).  This would need to be addressed if we ever made the game multi-player.
	/// </remarks>
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("session")]
	[global::SQLite.AutoIncrement]
	public int Session { get; set; }
	
	/// <summary>
	/// Gets or sets the train_raw_item_base_effort_value.
	/// </summary>
	/// <remarks>
	/// The level of effort value added per item when training with raw items.  It is multiplied by item's rating.
	/// </remarks>
	[global::SQLite.Column("train_raw_item_base_effort_value")]
	public int TrainRawItemBaseEffortValue { get; set; }
	
	/// <summary>
	/// Gets or sets the train_craft_item_base_effort_value.
	/// </summary>
	///  <remarks>
	/// The level of effort value added per item when training with crafting.  It is multiplied by item's rating.
	/// </remarks>
	[global::SQLite.Column("train_craft_item_base_effort_value")]
	public int TrainCraftItemBaseEffortValue { get; set; }
	
	/// <summary>
	/// Gets or sets the guest_item_min_effort_value.
	/// </summary>
	/// <remarks>
	/// The minimum level of effort value assigned to a falafel item that you bring to a customer.
	/// </remarks>
	[global::SQLite.Column("guest_item_min_effort_value")]
	public int GuestItemMinEffortValue { get; set; }
	
	/// <summary>
	/// Gets or sets the guest_item_max_effort_value.
	/// </summary>
	/// <remarks>
	///The maximum level of effort value assigned to a falafel item that you bring to a customer.
	/// </remarks>
	[global::SQLite.Column("guest_item_max_effort_value")]
	public int GuestItemMaxEffortValue { get; set; }
	
	/// <summary>
	/// Gets or sets the unique_guest_item_min_effort_value.
	/// </summary>
	///  <remarks>
	/// The minimum level of effort value assigned for a unique item that you can recruit a guest with.
	/// </remarks>
	[global::SQLite.Column("unique_guest_item_min_effort_value")]
	public int UniqueGuestItemMinEffortValue { get; set; }
	
	/// <summary>
	/// Gets or sets the unique_guest_item_max_effort_value.
	/// </summary>
	///  <remarks>
	/// The maximum level of effort value assigned for a unique item that you can recruit a guest with.
	/// </remarks>
	[global::SQLite.Column("unique_guest_item_max_effort_value")]
	public int UniqueGuestItemMaxEffortValue { get; set; }
	
	/// <summary>
	/// Gets or sets the order_board_single_effort_value_multiplier.
	/// </summary>
	///  <remarks>
	/// The value that single items are multiplied by when determining their level of effort value on the order board
	/// </remarks>
	[global::SQLite.Column("order_board_single_effort_value_multiplier")]
	public float OrderBoardSingleEffortValueMultiplier { get; set; }
	
	/// <summary>
	/// Gets or sets the order_board_double_effort_value_multiplier.
	/// </summary>
	/// <remarks>
	/// The value that double items are multiplied by when determining their level of effort value on the order board
	/// </remarks>
	[global::SQLite.Column("order_board_double_effort_value_multiplier")]
	public float OrderBoardDoubleEffortValueMultiplier { get; set; }
	
	/// <summary>
	/// Gets or sets the order_board_triple_effort_value_multiplier.
	/// </summary>
	/// <remarks>
	/// The value that triple items are multiplied by when determining their level of effort value on the order board
	/// </remarks>
	[global::SQLite.Column("order_board_triple_effort_value_multiplier")]
	public float OrderBoardTripleEffortValueMultiplier { get; set; }

	#region IDataSetter
	/// <summary>
	/// Matching is by property name. The effort bounds are stored as given, and nothing checks that
	/// a minimum is not above its maximum. With a raw base effort of 5, an item of rating 3 adds
	/// 15.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "Session":
		Session = value;
		break;
	      case "TrainRawItemBaseEffortValue":
		TrainRawItemBaseEffortValue = value;
		break;
	      case "TrainCraftItemBaseEffortValue":
		TrainCraftItemBaseEffortValue = value;
		break;
	      case "GuestItemMinEffortValue":
		GuestItemMinEffortValue = value;
		break;
	      case "GuestItemMaxEffortValue":
		GuestItemMaxEffortValue = value;
		break;
	      case "UniqueGuestItemMinEffortValue":
		UniqueGuestItemMinEffortValue = value;
		break;
	      case "UniqueGuestItemMaxEffortValue":
		UniqueGuestItemMaxEffortValue = value;
		break;
	      // Unknown names are dropped silently, so a misspelled key leaves the previous value in
	      // place.
	      default:
		break;
	      }
	}

	/// <summary>
	/// The three order board multipliers are floats and are set only here. The same names passed to
	/// SetDouble are discarded. A multiplier of 1.5 on an effort value of 20 gives 30.
	/// </summary>
	public virtual void SetFloat (string columnName, float value)
	{
	      switch (columnName) {
	      case "OrderBoardSingleEffortValueMultiplier":
		OrderBoardSingleEffortValueMultiplier = value;
		break;
	      case "OrderBoardDoubleEffortValueMultiplier":
		OrderBoardDoubleEffortValueMultiplier = value;
		break;
	      case "OrderBoardTripleEffortValueMultiplier":
		OrderBoardTripleEffortValueMultiplier = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// No double, bool, string or other typed columns exist, so this setter and the rest ignore
	/// every value.
	/// </summary>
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
