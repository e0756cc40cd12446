/*
 * Maps one row of the factory_slot table, made of four int columns, to an object filled by
 * IDataSetter calls. Because every column is an int, only SetInt has cases, and each other typed
 * setter ignores its input whatever the name. Names are matched to property names with exact case,
 * and an unknown name is dropped without error.
 */
using System;
using UnityEngine;
using EvdaFen;

namespace BrineTor.Models.DB
{
	[SQLite.Table("factory_slot")]
	public class FactorySlot : EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		
		[SQLite.PrimaryKey, SQLite.AutoIncrement]
		[SQLite.Column("factory_slot_id")]
		public int FactorySlotId {
			get;
			set;
		}
	
		/// <summary>
		/// StructureId and Slot carry separate single-column indexes, not one index over the pair,
		/// and nothing here stops two rows from sharing the same pair.
		/// </summary>
		[SQLite.Indexed]
		[SQLite.Column("structure_id")]
		public int StructureId {
			get;
			set;
		}
	
		[SQLite.Indexed]
		[SQLite.Column("slot")]
		public int Slot {
			get;
			set;
		}
	
		[SQLite.Column("unlock_gem")]
		public int UnlockGem {
			get;
			set;
		}
		
		/// <summary>
		/// SetInt("UnlockGem", 50) sets UnlockGem to 50; zero or negative values are stored as
		/// given, with no range check.
		/// </summary>
		public virtual void SetInt(string columnName, int value){
			switch(columnName){
			   
			   case "FactorySlotId": this.FactorySlotId = value; break;
			   
			   case "StructureId": this.StructureId = value; break;
			   
			   case "Slot": this.Slot = value; break;
			   
			   case "UnlockGem": this.UnlockGem = value; break;
			   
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
		
		/// <summary>
		/// There are no byte-array columns, so calls here have no effect.
		/// </summary>
		public virtual void SetByteArray(string columnName, byte[] value){
			switch(columnName){
			   
			}
		}

	}
}
