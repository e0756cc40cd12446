/*
 * Maps one row of the facility_event table, with int and string columns, to an object that a
 * reader fills through the IDataSetter methods. Values arrive one at a time as a property name
 * plus a typed value. SetInt assigns the six int properties and SetString the three string ones;
 * every other typed setter has no cases and drops its input. A value routed to the wrong setter,
 * such as SetInt("EventName", 1), is ignored rather than converted.
 */
using System;
using UnityEngine;
using EvdaFen;

namespace BrineTor.Models.DB
{
	[SQLite.Table("facility_event")]
	public class FacilityEvent : EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		
		/// <summary>
		/// Primary key with auto-increment, so the database generates it for inserted rows.
		/// </summary>
		[SQLite.Column("facility_event_id")]
		[SQLite.PrimaryKey, SQLite.AutoIncrement]
		public int FacilityEventId {
			get;
			set;
		}
	
		[SQLite.Column("structure_id")]
		[SQLite.Indexed]
		public int StructureId {
			get;
			set;
		}
	
		[SQLite.Column("event_name")]
		public string EventName {
			get;
			set;
		}
	
		[SQLite.Column("event")]
		public int Event {
			get;
			set;
		}
	
		[SQLite.Column("icon_path")]
		public string IconPath {
			get;
			set;
		}
	
		[SQLite.Column("unlock_level")]
		public int UnlockLevel {
			get;
			set;
		}
	
		[SQLite.Column("period")]
		public int Period {
			get;
			set;
		}
	
		/// <summary>
		/// Indexed, unlike the other string columns, so queries that filter on earn_type can use an
		/// index.
		/// </summary>
		[SQLite.Column("earn_type"), SQLite.Indexed]
		public string EarnType {
			get;
			set;
		}
	
		[SQLite.Column("earn_amount")]
		public int EarnAmount {
			get;
			set;
		}
		
		/// <summary>
		/// Matches on property names with exact case: SetInt("Period", 60) sets Period to 60, while
		/// the column spelling "period" is ignored.
		/// </summary>
		public virtual void SetInt(string columnName, int value){
			switch(columnName){
			   
			   case "FacilityEventId": this.FacilityEventId = value; break;
			   
			   case "StructureId": this.StructureId = value; break;
			   
			   case "Event": this.Event = value; break;
			   
			   case "UnlockLevel": this.UnlockLevel = value; break;
			   
			   case "Period": this.Period = value; break;
			   
			   case "EarnAmount": this.EarnAmount = value; break;
			   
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
		/// Stores the string reference as given, with no trimming or checks, so
		/// SetString("IconPath", null) leaves IconPath null.
		/// </summary>
		public virtual void SetString(string columnName, string value){
			switch(columnName){
			   
			   case "EventName": this.EventName = value; break;
			   
			   case "IconPath": this.IconPath = value; break;
			   
			   case "EarnType": this.EarnType = value; break;
			   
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
