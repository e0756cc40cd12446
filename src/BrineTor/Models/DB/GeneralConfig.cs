using UnityEngine;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{		
	/// <summary>
	/// Maps one row of the general_config table. The SQLite.IDataSetter methods below give a second
	/// way to fill it: each value is assigned by property name through a switch, with one method
	/// per value type.
	/// </summary>
	[SQLite.Table("general_config")]
	public class GeneralConfig : IDataAccessObject, SQLite.IDataSetter
	{
		public GeneralConfig()
		{
		}
		
		#region Data Fields
		
		/// <summary>
		/// Gets or sets the general_config_id value
		/// </summary>
		[SQLite.PrimaryKey()]
		[SQLite.AutoIncrement()]
		[SQLite.Column("general_config_id")]
		public int GeneralConfigId { get; set; }
		/// <summary>
		/// Gets or sets the train_raw_item_load_xp_multiplier value
		/// </summary>
		[SQLite.Column("train_raw_item_load_xp_multiplier")]
		public float TrainRawItemLoadXpMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the train_craft_item_load_xp_multiplier value
		/// </summary>
		[SQLite.Column("train_craft_item_load_xp_multiplier")]
		public float TrainCraftItemLoadXpMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the train_raw_item_reward_coin_multiplier value
		/// </summary>
		[SQLite.Column("train_raw_item_reward_coin_multiplier")]
		public float TrainRawItemRewardCoinMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the train_raw_item_reward_xp_multiplier value
		/// </summary>
		[SQLite.Column("train_raw_item_reward_xp_multiplier")]
		public float TrainRawItemRewardXpMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the train_craft_item_reward_coin_multiplier value
		/// </summary>
		[SQLite.Column("train_craft_item_reward_coin_multiplier")]
		public float TrainCraftItemRewardCoinMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the train_craft_item_reward_xp_multiplier value
		/// </summary>
		[SQLite.Column("train_craft_item_reward_xp_multiplier")]
		public float TrainCraftItemRewardXpMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the guest_item_order_coin_multiplier value
		/// </summary>
		[SQLite.Column("guest_item_order_coin_multiplier")]
		public float GuestItemOrderCoinMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the guest_item_order_xp_multiplier value
		/// </summary>
		[SQLite.Column("guest_item_order_xp_multiplier")]
		public float GuestItemOrderXpMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the unique_guest_item_order_coin_multiplier value
		/// </summary>
		[SQLite.Column("unique_guest_item_order_coin_multiplier")]
		public float UniqueGuestItemOrderCoinMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the unique_guest_item_order_xp_multiplier value
		/// </summary>
		[SQLite.Column("unique_guest_item_order_xp_multiplier")]
		public float UniqueGuestItemOrderXpMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the craft_xp_multiplier value
		/// </summary>
		[SQLite.Column("craft_xp_multiplier")]
		public float CraftXpMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the feed_pet_xp_multiplier value
		/// </summary>
		[SQLite.Column("feed_pet_xp_multiplier")]
		public float FeedPetXpMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the second_per_gem value
		/// </summary>
		[SQLite.Column("second_per_gem")]
		public int SecondPerGem { get; set; }
		/// <summary>
		/// Gets or sets the adventure_not_enough_item_amount1 value
		/// </summary>
		[SQLite.Column("adventure_not_enough_item_amount1")]
		public int AdventureNotEnoughItemAmount1 { get; set; }
		/// <summary>
		/// Gets or sets the adventure_not_enough_item_amount2 value
		/// </summary>
		[SQLite.Column("adventure_not_enough_item_amount2")]
		public int AdventureNotEnoughItemAmount2 { get; set; }
		/// <summary>
		/// Gets or sets the adventure_not_enough_item_amount3 value
		/// </summary>
		[SQLite.Column("adventure_not_enough_item_amount3")]
		public int AdventureNotEnoughItemAmount3 { get; set; }
		/// <summary>
		/// Gets or sets the adventure_not_enough_item_amount4 value
		/// </summary>
		[SQLite.Column("adventure_not_enough_item_amount4")]
		public int AdventureNotEnoughItemAmount4 { get; set; }
		/// <summary>
		/// Gets or sets the special_wine_first_time_craft_reward value
		/// </summary>
		[SQLite.Column("special_wine_first_time_craft_reward")]
		public float SpecialWineFirstTimeCraftReward { get; set; }
		/// <summary>
		/// Gets or sets the guest_item_desire_refresh_period value
		/// </summary>
		[SQLite.Column("guest_item_desire_refresh_period")]
		public int GuestItemDesireRefreshPeriod { get; set; }
		/// <summary>
		/// Gets or sets the unique_guest_item_desire_refresh_period value
		/// </summary>
		[SQLite.Column("unique_guest_item_desire_refresh_period")]
		public int UniqueGuestItemDesireRefreshPeriod { get; set; }
		/// <summary>
		/// Gets or sets the storage_sell_coin_multiplier value
		/// </summary>
		[SQLite.Column("storage_sell_coin_multiplier")]
		public float StorageSellCoinMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the order_board_coin_group_coin_multiplier value
		/// </summary>
		[SQLite.Column("order_board_coin_group_coin_multiplier")]
		public float OrderBoardCoinGroupCoinMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the order_board_coin_group_xp_multipler value
		/// </summary>
		[SQLite.Column("order_board_coin_group_xp_multipler")]
		public float OrderBoardCoinGroupXpMultipler { get; set; }
		/// <summary>
		/// Gets or sets the order_board_xp_group_coin_multiplier value
		/// </summary>
		[SQLite.Column("order_board_xp_group_coin_multiplier")]
		public float OrderBoardXpGroupCoinMultiplier { get; set; }
		/// <summary>
		/// Gets or sets the order_board_xp_group_xp_multipler value
		/// </summary>
		[SQLite.Column("order_board_xp_group_xp_multipler")]
		public float OrderBoardXpGroupXpMultipler { get; set; }
		/// <summary>
		/// Gets or sets the order_board_item_level_range value
		/// </summary>
		[SQLite.Column("order_board_item_level_range")]
		public int OrderBoardItemLevelRange { get; set; }
		
		#endregion
		
	    /// <summary>
	    /// Assigns the int-typed properties by their C# property name, not by the snake_case name
	    /// in the Column attribute. A name such as "second_per_gem", or any unknown name, matches
	    /// no case and the value is dropped without error. Virtual so a derived class can add its
	    /// own cases and pass the rest here.
	    /// </summary>
	    public virtual void SetInt(string columnName, int value)
        {
            // Each label must stay identical to its property name. Renaming a property means
            // renaming its label too, or that property is no longer set here.
            switch(columnName) {
				// GeneralConfigId is the auto-increment primary key; this replaces whatever key
				// the object already holds.
				case "GeneralConfigId":
					GeneralConfigId = value;
					break;
				case "SecondPerGem":
					SecondPerGem = value;
					break;
				case "AdventureNotEnoughItemAmount1":
					AdventureNotEnoughItemAmount1 = value;
					break;
				case "AdventureNotEnoughItemAmount2":
					AdventureNotEnoughItemAmount2 = value;
					break;
				case "AdventureNotEnoughItemAmount3":
					AdventureNotEnoughItemAmount3 = value;
					break;
				case "AdventureNotEnoughItemAmount4":
					AdventureNotEnoughItemAmount4 = value;
					break;
				case "GuestItemDesireRefreshPeriod":
					GuestItemDesireRefreshPeriod = value;
					break;
				case "UniqueGuestItemDesireRefreshPeriod":
					UniqueGuestItemDesireRefreshPeriod = value;
					break;
				case "OrderBoardItemLevelRange":
					OrderBoardItemLevelRange = value;
					break;
			}
        }
		
	    /// <summary>
	    /// Same rule as SetInt, for the float-typed properties. SpecialWineFirstTimeCraftReward is
	    /// handled here because it is declared float, not int.
	    /// </summary>
	    public virtual void SetFloat(string columnName, float value)
        {
            switch(columnName) {
				case "TrainRawItemLoadXpMultiplier":
					TrainRawItemLoadXpMultiplier = value;
					break;
				case "TrainCraftItemLoadXpMultiplier":
					TrainCraftItemLoadXpMultiplier = value;
					break;
				case "TrainRawItemRewardCoinMultiplier":
					TrainRawItemRewardCoinMultiplier = value;
					break;
				case "TrainRawItemRewardXpMultiplier":
					TrainRawItemRewardXpMultiplier = value;
					break;
				case "TrainCraftItemRewardCoinMultiplier":
					TrainCraftItemRewardCoinMultiplier = value;
					break;
				case "TrainCraftItemRewardXpMultiplier":
					TrainCraftItemRewardXpMultiplier = value;
					break;
				case "GuestItemOrderCoinMultiplier":
					GuestItemOrderCoinMultiplier = value;
					break;
				case "GuestItemOrderXpMultiplier":
					GuestItemOrderXpMultiplier = value;
					break;
				case "UniqueGuestItemOrderCoinMultiplier":
					UniqueGuestItemOrderCoinMultiplier = value;
					break;
				case "UniqueGuestItemOrderXpMultiplier":
					UniqueGuestItemOrderXpMultiplier = value;
					break;
				case "CraftXpMultiplier":
					CraftXpMultiplier = value;
					break;
				case "FeedPetXpMultiplier":
					FeedPetXpMultiplier = value;
					break;
				case "SpecialWineFirstTimeCraftReward":
					SpecialWineFirstTimeCraftReward = value;
					break;
				case "StorageSellCoinMultiplier":
					StorageSellCoinMultiplier = value;
					break;
				case "OrderBoardCoinGroupCoinMultiplier":
					OrderBoardCoinGroupCoinMultiplier = value;
					break;
				// The labels match the property names letter for letter, including "Multipler", so
				// a label and its property must always be changed together.
				case "OrderBoardCoinGroupXpMultipler":
					OrderBoardCoinGroupXpMultipler = value;
					break;
				case "OrderBoardXpGroupCoinMultiplier":
					OrderBoardXpGroupCoinMultiplier = value;
					break;
				case "OrderBoardXpGroupXpMultipler":
					OrderBoardXpGroupXpMultipler = value;
					break;
			}
        }
		
	    /// <summary>
	    /// No property here is double, bool, string, DateTime or any of the types below, so these
	    /// setters accept the call and ignore it. A new field of such a type needs a matching case
	    /// in its setter.
	    /// </summary>
	    public virtual void SetDouble(string columnName, double value)
        {
        }
		
	    public virtual void SetBool(string columnName, bool value)
        {
        }
		
	    public virtual void SetString(string columnName, string value)
        {
        }
		
	    public virtual void SetDateTime(string columnName, System.DateTime value)
        {
        }
		
	    public virtual void SetByte(string columnName, byte value)
        {
        }
		
	    public virtual void SetSByte(string columnName, sbyte value)
        {
        }
		
	    public virtual void SetInt16(string columnName, short value)
        {
        }
		
	    public virtual void SetUInt16(string columnName, ushort value)
        {
        }
		
	    public virtual void SetUInt32(string columnName, uint value)
        {
        }
		
	    public virtual void SetLong(string columnName, long value)
        {
        }
		
	    public virtual void SetDecimal(string columnName, decimal value)
        {
        }
		
	    public virtual void SetByteArray(string columnName, byte[] value)
        {
        }
	}
}
