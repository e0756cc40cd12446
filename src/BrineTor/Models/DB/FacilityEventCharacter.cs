/*
 * Maps one row of the facility_event_character table to an object filled through IDataSetter
 * calls. SetInt assigns the id, FacilityEventId and EventSpot, and SetString assigns
 * AssetBundleName and PrefabPath. The remaining typed setters have empty switches. Values sent to
 * those setters, or sent under any name other than these five, leave the object untouched.
 */
using System;
using UnityEngine;
using EvdaFen;

namespace BrineTor.Models.DB
{
	[SQLite.Table("facility_event_character")]
	public class FacilityEventCharacter : EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		
		/// <summary>
		/// Generated by the database on insert because of the auto-increment primary key.
		/// </summary>
		[SQLite.AutoIncrement, SQLite.PrimaryKey]
		[SQLite.Column("facility_event_character_id")]
		public int FacilityEventCharacterId {
			get;
			set;
		}
	
		/// <summary>
		/// Indexed so that rows can be looked up by this id without scanning the whole table.
		/// </summary>
		[SQLite.Indexed]
		[SQLite.Column("facility_event_id")]
		public int FacilityEventId {
			get;
			set;
		}
	
		[SQLite.Column("asset_bundle_name")]
		public string AssetBundleName {
			get;
			set;
		}
	
		[SQLite.Column("prefab_path")]
		public string PrefabPath {
			get;
			set;
		}
	
		[SQLite.Column("event_spot")]
		public int EventSpot {
			get;
			set;
		}
		
		public virtual void SetInt(string columnName, int value){
			switch(columnName){
			   
			   case "FacilityEventCharacterId": this.FacilityEventCharacterId = value; break;
			   
			   case "FacilityEventId": this.FacilityEventId = value; break;
			   
			   case "EventSpot": this.EventSpot = value; break;
			   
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
		
		/// <summary>
		/// Keys on property names: SetString("PrefabPath", "x") sets PrefabPath, but
		/// SetString("prefab_path", "x") matches nothing. A null value is stored as is.
		/// </summary>
		public virtual void SetString(string columnName, string value){
			switch(columnName){
			   
			   case "AssetBundleName": this.AssetBundleName = value; break;
			   
			   case "PrefabPath": this.PrefabPath = value; break;
			   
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
		/// There are no byte-array columns, so any call here returns without effect.
		/// </summary>
		public virtual void SetByteArray(string columnName, byte[] value){
			switch(columnName){
			   
			}
		}

	}
}
