using UnityEngine;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{		
	/// <summary>
	/// Maps one row of iap_product. Values can also be assigned by property name through the
	/// SQLite.IDataSetter methods.
	/// </summary>
	[SQLite.Table("iap_product")]
	public class IapProduct : IDataAccessObject, SQLite.IDataSetter
	{
		public IapProduct()
		{
		}
		
		#region Data Fields
		
		/// <summary>
		/// Gets or sets the iap_product_id value
		/// </summary>
		[SQLite.PrimaryKey()]
		[SQLite.AutoIncrement()]
		[SQLite.Column("iap_product_id")]
		public int IapProductId { get; set; }
		/// <summary>
		/// Gets or sets the currency_type value
		/// </summary>
		[SQLite.Column("currency_type")]
        [SQLite.Indexed()]
		public string CurrencyType { get; set; }
		/// <summary>
		/// Gets or sets the name value
		/// </summary>
		[SQLite.Column("name")]
		public string Name { get; set; }
		/// <summary>
		/// Gets or sets the amount value
		/// </summary>
		[SQLite.Column("amount")]
		public int Amount { get; set; }
		/// <summary>
		/// Gets or sets the bonus value
		/// </summary>
		[SQLite.Column("bonus")]
		public string Bonus { get; set; }
		/// <summary>
		/// Gets or sets the description value
		/// </summary>
		[SQLite.Column("description")]
		public string Description { get; set; }
		/// <summary>
		/// Gets or sets the sku value
		/// </summary>
		[SQLite.Column("sku")]
		public string Sku { get; set; }
		/// <summary>
		/// Gets or sets the purchase_cost value
		/// </summary>
		[SQLite.Column("purchase_cost")]
		public float PurchaseCost { get; set; }
		/// <summary>
		/// Gets or sets the icon_path value
		/// </summary>
		[SQLite.Column("icon_path")]
		public string IconPath { get; set; }
		
		#endregion
		
	    /// <summary>
	    /// Cases use C# property names, not column names such as "iap_product_id". An unmatched
	    /// name is ignored without error.
	    /// </summary>
	    public virtual void SetInt(string columnName, int value)
        {
            switch(columnName) {
				case "IapProductId":
					IapProductId = value;
					break;
				case "Amount":
					Amount = value;
					break;
			}
        }
		
	    /// <summary>
	    /// PurchaseCost is the only float property, so it is the only case.
	    /// </summary>
	    public virtual void SetFloat(string columnName, float value)
        {
            switch(columnName) {
				case "PurchaseCost":
					PurchaseCost = value;
					break;
			}
        }
		
	    /// <summary>
	    /// No double or bool properties exist, so these setters, and every one from SetDateTime on,
	    /// do nothing.
	    /// </summary>
	    public virtual void SetDouble(string columnName, double value)
        {
        }
		
	    public virtual void SetBool(string columnName, bool value)
        {
        }
		
	    /// <summary>
	    /// Each case stores the value as given, so a null value leaves the property null.
	    /// </summary>
	    public virtual void SetString(string columnName, string value)
        {
            switch(columnName) {
				case "CurrencyType":
					CurrencyType = value;
					break;
				case "Name":
					Name = value;
					break;
				case "Bonus":
					Bonus = value;
					break;
				case "Description":
					Description = value;
					break;
				case "Sku":
					Sku = value;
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
	}
}
