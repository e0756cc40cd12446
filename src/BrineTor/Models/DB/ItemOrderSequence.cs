/*
 * Holds one row of the item_order_sequence table, pairing an order type string with an item id and
 * a count, and receives loaded values through typed setter hooks. SetInt handles the three integer
 * properties and SetString handles the order type. Every other setter ignores its input, so each
 * value must arrive through the method whose type matches its property.
 */
using UnityEngine;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{		
	[SQLite.Table("item_order_sequence")]
	public class ItemOrderSequence : IDataAccessObject, SQLite.IDataSetter
	{
		public ItemOrderSequence()
		{
		}
		
		#region Data Fields
		
		/// <summary>
		/// Gets or sets the item_order_sequence_id value
		/// </summary>
		[SQLite.PrimaryKey()]
		[SQLite.Column("item_order_sequence_id")]
		[SQLite.AutoIncrement()]
		public int ItemOrderSequenceId { get; set; }
		/// <summary>
		/// Gets or sets the order_type value
		/// </summary>
		[SQLite.Column("order_type")]
        [SQLite.Indexed()]
		public string OrderType { get; set; }
		/// <summary>
		/// Gets or sets the item_id value
		/// </summary>
		[SQLite.Indexed()]
		[SQLite.Column("item_id")]
		public int ItemId { get; set; }
		/// <summary>
		/// Gets or sets the count value
		/// </summary>
		[SQLite.Column("count")]
		public int Count { get; set; }
		
		#endregion
		
	    /// <summary>
	    /// Keys are property names, so "item_id" would not match "ItemId" and its value would be
	    /// ignored without error. The primary key can also be assigned here.
	    /// </summary>
	    public virtual void SetInt(string columnName, int value)
        {
            switch(columnName) {
				case "ItemOrderSequenceId":
					ItemOrderSequenceId = value;
					break;
				case "ItemId":
					ItemId = value;
					break;
				case "Count":
					Count = value;
					break;
			}
        }
		
	    public virtual void SetFloat(string columnName, float value)
        {
        }
		
	    public virtual void SetDouble(string columnName, double value)
        {
        }
		
	    public virtual void SetBool(string columnName, bool value)
        {
        }
		
	    /// <summary>
	    /// OrderType is the only string field. The value, including null, is stored as given, with
	    /// no check.
	    /// </summary>
	    public virtual void SetString(string columnName, string value)
        {
            switch(columnName) {
				case "OrderType":
					OrderType = value;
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
	}
}
