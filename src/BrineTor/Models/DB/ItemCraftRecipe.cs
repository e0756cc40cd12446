/*
 * Describes one crafting recipe that links an item id to a structure id, with its duration, output
 * count and experience. A loader fills it field by field through the SQLite.IDataSetter hooks.
 * Every field is an int, so only SetInt assigns anything, and the other typed setters accept their
 * values and discard them.
 */
using UnityEngine;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{		
	/// <summary>
	/// The class maps to the item_craft_recipe table. ItemId and StructureId are indexed, which
	/// suits looking up recipes by item or by structure.
	/// </summary>
	[SQLite.Table("item_craft_recipe")]
	public class ItemCraftRecipe : IDataAccessObject, SQLite.IDataSetter
	{
		public ItemCraftRecipe()
		{
		}
		
		#region Data Fields
		
		/// <summary>
		/// Gets or sets the item_craft_recipe_id value
		/// </summary>
		[SQLite.AutoIncrement()]
		[SQLite.PrimaryKey()]
		[SQLite.Column("item_craft_recipe_id")]
		public int ItemCraftRecipeId { get; set; }
		/// <summary>
		/// Gets or sets the item_id value
		/// </summary>
		[SQLite.Column("item_id")]
        [SQLite.Indexed()]
		public int ItemId { get; set; }
		/// <summary>
		/// Gets or sets the structure_id value
		/// </summary>
		[SQLite.Column("structure_id")]
        [SQLite.Indexed()]
		public int StructureId { get; set; }
		/// <summary>
		/// Gets or sets the craft_period value
		/// </summary>
		[SQLite.Column("craft_period")]
		public int CraftPeriod { get; set; }
		/// <summary>
		/// Gets or sets the quantity value
		/// </summary>
		[SQLite.Column("quantity")]
		public int Quantity { get; set; }
		/// <summary>
		/// Gets or sets the earn_xp value
		/// </summary>
		[SQLite.Column("earn_xp")]
		public int EarnXp { get; set; }
		
		#endregion
		
	    /// <summary>
	    /// Keys are matched by property name, for example "CraftPeriod", not by the column name
	    /// "craft_period". An unknown key falls through the switch and leaves every field
	    /// unchanged. All six properties, the primary key included, can be set this way.
	    /// </summary>
	    public virtual void SetInt(string columnName, int value)
        {
            switch(columnName) {
				case "ItemCraftRecipeId":
					ItemCraftRecipeId = value;
					break;
				case "ItemId":
					ItemId = value;
					break;
				case "StructureId":
					StructureId = value;
					break;
				case "CraftPeriod":
					CraftPeriod = value;
					break;
				case "Quantity":
					Quantity = value;
					break;
				case "EarnXp":
					EarnXp = value;
					break;
			}
        }
		
	    /// <summary>
	    /// This setter is virtual and empty, so a subclass can override it for types this class
	    /// does not store. A float passed with a key such as "Quantity" is dropped here, not
	    /// converted to int.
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
