using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_factory_slot table.
    /// </summary>
    [global::SQLite.Table("user_factory_slot")]
    public class UserFactorySlot : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_factory_slot_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_factory_slot_id")]
	public int UserFactorySlotId { get; set; }
	
	/// <summary>
	/// Gets or sets the user_structure_id.
	/// </summary>
	[global::SQLite.Column("user_structure_id")]
	[global::SQLite.Indexed]
	public int UserStructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the slot.
	/// </summary>
	[global::SQLite.Column("slot")]
	public int Slot { get; set; }
	
	/// <summary>
	/// Gets or sets the item_craft_recipe_id.
	/// </summary>
	[global::SQLite.Column("item_craft_recipe_id")]
	public int ItemCraftRecipeId { get; set; }
	
	/// <summary>
	/// Gets or sets the item_id.
	/// </summary>
	[global::SQLite.Column("item_id")]
	public int ItemId { get; set; }
	
	/// <summary>
	/// Gets or sets the state.
	/// </summary>
	[global::SQLite.Column("state")]
	public string State { get; set; }
	
	/// <summary>
	/// Gets or sets the remain_craft_time.
	/// </summary>
	[global::SQLite.Column("remain_craft_time")]
	public int RemainCraftTime { get; set; }
	
	/// <summary>
	/// Gets or sets the total_craft_time.
	/// </summary>
	[global::SQLite.Column("total_craft_time")]
	public int TotalCraftTime { get; set; }

	#region IDataSetter
	/// <summary>
	/// Seven of the eight members are ints and are set here. Keys are property names
	/// ("RemainCraftTime"), matched exactly and case-sensitively. A null, unknown or column-style
	/// name such as "remain_craft_time" is ignored, and the member keeps its previous value.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserFactorySlotId":
		UserFactorySlotId = value;
		break;
	      case "UserStructureId":
		UserStructureId = value;
		break;
	      case "Slot":
		Slot = value;
		break;
	      case "ItemCraftRecipeId":
		ItemCraftRecipeId = value;
		break;
	      case "ItemId":
		ItemId = value;
		break;
	      // The two craft times are stored independently. Nothing here keeps RemainCraftTime
	      // within TotalCraftTime or above zero.
	      case "RemainCraftTime":
		RemainCraftTime = value;
		break;
	      case "TotalCraftTime":
		TotalCraftTime = value;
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
	/// State is free text, and any string, including null or empty, is stored unchanged.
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
