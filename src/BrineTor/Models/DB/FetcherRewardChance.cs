/*
 * Maps one row of the fetcher_reward_chance table to an object filled through IDataSetter calls.
 * Seven int properties come in through SetInt and the float ItemChance through SetFloat; every
 * other typed setter has an empty switch. Values are routed by property name with exact case. A
 * value sent to the wrong setter, such as SetInt("ItemChance", 1), is dropped rather than
 * converted.
 */
using System;
using UnityEngine;
using EvdaFen;

namespace BrineTor.Models.DB
{
	[SQLite.Table("fetcher_reward_chance")]
	public class FetcherRewardChance : EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		
		/// <summary>
		/// Auto-increment primary key, so the database generates the id for new rows.
		/// </summary>
		[SQLite.Column("fetcher_reward_chance_id"), SQLite.PrimaryKey, SQLite.AutoIncrement]
		public int FetcherRewardChanceId {
			get;
			set;
		}
	
		[SQLite.Column("structure_id")]
		[SQLite.Indexed]
		public int StructureId {
			get;
			set;
		}
	
		[SQLite.Column("total_cart")]
		public int TotalCart {
			get;
			set;
		}
	
		[SQLite.Column("cart")]
		public int Cart {
			get;
			set;
		}
	
		[SQLite.Column("unlock_level")]
		public int UnlockLevel {
			get;
			set;
		}
	
		/// <summary>
		/// Indexed, like StructureId, so rows can be found by item without a full scan.
		/// </summary>
		[SQLite.Indexed]
		[SQLite.Column("item_id")]
		public int ItemId {
			get;
			set;
		}
	
		[SQLite.Column("item_quantity")]
		public int ItemQuantity {
			get;
			set;
		}
	
		/// <summary>
		/// Stored as SetFloat gives it, with no range check, so both 0.25f and 25f are accepted.
		/// </summary>
		[SQLite.Column("item_chance")]
		public float ItemChance {
			get;
			set;
		}
		
		/// <summary>
		/// TotalCart and Cart are separate properties, each set by its own call: SetInt("Cart", 3)
		/// sets Cart to 3 and leaves TotalCart unchanged.
		/// </summary>
		public virtual void SetInt(string columnName, int value){
			switch(columnName){
			   
			   case "FetcherRewardChanceId": this.FetcherRewardChanceId = value; break;
			   
			   case "StructureId": this.StructureId = value; break;
			   
			   case "TotalCart": this.TotalCart = value; break;
			   
			   case "Cart": this.Cart = value; break;
			   
			   case "UnlockLevel": this.UnlockLevel = value; break;
			   
			   case "ItemId": this.ItemId = value; break;
			   
			   case "ItemQuantity": this.ItemQuantity = value; break;
			   
			}
		}
		
		/// <summary>
		/// Handles the only float column: SetFloat("ItemChance", 0.5f) sets ItemChance to 0.5.
		/// </summary>
		public virtual void SetFloat(string columnName, float value){
			switch(columnName){
			   
			   case "ItemChance": this.ItemChance = value; break;
			   
			}
		}
		
		public virtual void SetDouble(string columnName, double value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetBool(string columnName, bool value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetString(string columnName, string value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetDateTime(string columnName, DateTime value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetByte(string columnName, byte value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetSByte(string columnName, sbyte value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetInt16(string columnName, short value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetUInt16(string columnName, ushort value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetUInt32(string columnName, uint value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetLong(string columnName, Int64 value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetDecimal(string columnName, decimal value){
			switch(columnName){
			   
			}
		}
		
		public virtual void SetByteArray(string columnName, byte[] value){
			switch(columnName){
			   
			}
		}

	}
}
