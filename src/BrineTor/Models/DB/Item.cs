using UnityEngine;
using System.Linq;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{		
	/// <summary>
	/// Maps one row of item. IconName is derived from IconPath and is not stored as a column.
	/// </summary>
	[SQLite.Table("item")]
	public class Item : IDataAccessObject, SQLite.IDataSetter
	{
		public Item()
		{
		}
		
		#region Data Fields
		
		/// <summary>
		/// Gets or sets the item_id value
		/// </summary>
		[SQLite.PrimaryKey()]
		[SQLite.Column("item_id")]
		[SQLite.AutoIncrement()]
		public int ItemId { get; set; }
		/// <summary>
		/// Gets or sets the item_type value
		/// </summary>
		[SQLite.Indexed()]
		[SQLite.Column("item_type")]
		public string ItemType { get; set; }
		/// <summary>
		/// Gets or sets the unlock_level value
		/// </summary>
		[SQLite.Column("unlock_level")]
        [SQLite.Indexed()]
		public int UnlockLevel { get; set; }
		/// <summary>
		/// Gets or sets the item_name value
		/// </summary>
		[SQLite.Column("item_name")]
		public string ItemName { get; set; }
		/// <summary>
		/// Gets or sets the description value
		/// </summary>
		[SQLite.Column("description")]
		public string Description { get; set; }
		/// <summary>
		/// Gets or sets the load_type value
		/// </summary>
		[SQLite.Column("load_type")]
        [SQLite.Indexed()]
		public string LoadType { get; set; }
		/// <summary>
		/// Gets or sets the food_type value
		/// </summary>
		[SQLite.Column("food_type")]
		public string FoodType { get; set; }
		/// <summary>
		/// Gets or sets the item_recipe_level value
		/// </summary>
		[SQLite.Column("item_recipe_level")]
		public int ItemRecipeLevel { get; set; }
		/// <summary>
		/// Gets or sets the effort_value value
		/// </summary>
		[SQLite.Column("effort_value")]
		public int EffortValue { get; set; }
		/// <summary>
		/// Gets or sets the buy_gem value
		/// </summary>
		[SQLite.Column("buy_gem")]
		public int BuyGem { get; set; }
		/// <summary>
		/// Gets or sets the sell_coin value
		/// </summary>
		[SQLite.Column("sell_coin")]
		public int SellCoin { get; set; }
		/// <summary>
		/// Gets or sets the sell_xp value
		/// </summary>
		[SQLite.Column("sell_xp")]
		public int SellXp { get; set; }
		/// <summary>
		/// Gets or sets the icon_path value
		/// </summary>
		[SQLite.Column("icon_path")]
		public string IconPath { get; set; }
		
		#endregion
		
	    /// <summary>
	    /// Matched on property name. "item_id" or any unknown name matches nothing and is dropped.
	    /// </summary>
	    public virtual void SetInt(string columnName, int value)
        {
            switch(columnName) {
				case "ItemId":
					ItemId = value;
					break;
				case "UnlockLevel":
					UnlockLevel = value;
					break;
				case "ItemRecipeLevel":
					ItemRecipeLevel = value;
					break;
				case "EffortValue":
					EffortValue = value;
					break;
				case "BuyGem":
					BuyGem = value;
					break;
				case "SellCoin":
					SellCoin = value;
					break;
				case "SellXp":
					SellXp = value;
					break;
			}
        }
		
	    /// <summary>
	    /// Item has no float, double or bool properties, so these setters, and every one after
	    /// SetString, ignore each call.
	    /// </summary>
	    public virtual void SetFloat(string columnName, float value)
        {
        }
		
	    public virtual void SetDouble(string columnName, double value)
        {
        }
		
	    public virtual void SetBool(string columnName, bool value)
        {
        }
		
	    public virtual void SetString(string columnName, string value)
        {
            switch(columnName) {
				case "ItemType":
					ItemType = value;
					break;
				case "ItemName":
					ItemName = value;
					break;
				case "Description":
					Description = value;
					break;
				case "LoadType":
					LoadType = value;
					break;
				case "FoodType":
					FoodType = value;
					break;
				case "IconPath":
					IconPath = value;
					break;
			}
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

		/// <summary>
		/// Gets the icon name (without extensions)
		/// </summary>		
		[SQLite.Ignore]
        public string IconName { 
            // A null IconPath throws NullReferenceException here. Only '/' is treated as a folder
            // separator, so a path using '\' keeps its folders.
            get {
                // Split always yields at least one element, so Last never throws. A path with no
                // '/' is used whole.
                string filenamewithext = IconPath.Split('/').Last();
                // Cuts at the first dot, not the last: "icons/food/apple.png" gives "apple", while
                // "icons/my.apple.png" gives "my".
                return filenamewithext.Split('.').First();
            }
        }
	}
}
