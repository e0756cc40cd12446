/*
 * Maps one row of the expansion_item_tool table to an object. The SQLite attributes tie each int
 * property to a column, and the IDataSetter methods let a reader fill those properties one value
 * at a time by name. Each typed setter switches on a property name and assigns the matching
 * property. All four columns are ints, so only SetInt has cases and every other setter ignores
 * whatever it is handed.
 */
using System;
using UnityEngine;
using EvdaFen;

namespace BrineTor.Models.DB
{
	[SQLite.Table("expansion_item_tool")]
	public class ExpansionItemTool : EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		
		/// <summary>
		/// Marked primary key and auto-increment, so the database generates it for new rows; SetInt
		/// can still overwrite it.
		/// </summary>
		[SQLite.Column("expansion_item_tool_id")]
		[SQLite.PrimaryKey, SQLite.AutoIncrement]
		public int ExpansionItemToolId {
			get;
			set;
		}
	
		[SQLite.Column("stucture_id")]
		[SQLite.Indexed]
		public int StuctureId {
			get;
			set;
		}
	
		[SQLite.Column("item_id")]
		[SQLite.Indexed]
		public int ItemId {
			get;
			set;
		}
	
		[SQLite.Column("quantity")]
		public int Quantity {
			get;
			set;
		}
		
		/// <summary>
		/// Keys on the C# property name, not the column name: SetInt("Quantity", 5) sets Quantity
		/// to 5, while SetInt("quantity", 5) matches no case and changes nothing. The match is
		/// case-sensitive, and unknown names fall through without error.
		/// </summary>
		public virtual void SetInt(string columnName, int value){
			switch(columnName){
			   
			   case "ExpansionItemToolId": this.ExpansionItemToolId = value; break;
			   
			   case "StuctureId": this.StuctureId = value; break;
			   
			   case "ItemId": this.ItemId = value; break;
			   
			   case "Quantity": this.Quantity = value; break;
			   
			}
		}
		
		public virtual void SetFloat(string columnName, float value){
			switch(columnName){
			   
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
