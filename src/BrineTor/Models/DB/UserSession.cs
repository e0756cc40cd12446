/*
 * Maps one row of the user_session table onto this object through SQLite attributes: a string
 * session type, int structure id and session values, and a float last start time. The IDataSetter
 * methods fill properties one at a time, routing by property name within the setter for the
 * property's own type, so int, float and string values each arrive through a different method.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_session table.
    /// </summary>
    [global::SQLite.Table("user_session")]
    public class UserSession : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_session_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_session_id")]
	public int UserSessionId { get; set; }
	
	/// <summary>
	/// Gets or sets the session_type.
	/// </summary>
	[global::SQLite.Column("session_type")]
	public string SessionType { get; set; }
	
	/// <summary>
	/// Gets or sets the structure_id.
	/// </summary>
	[global::SQLite.Column("structure_id")]
	public int StructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the session.
	/// </summary>
	[global::SQLite.Column("session")]
	public int Session { get; set; }
	
	/// <summary>
	/// Gets or sets the last_start_time.
	/// </summary>
	[global::SQLite.Column("last_start_time")]
	public float LastStartTime { get; set; }

	#region IDataSetter
	/// <summary>
	/// StructureId and Session take ints alongside the key; SessionType and LastStartTime are not
	/// handled here even if named.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserSessionId":
		UserSessionId = value;
		break;
	      case "StructureId":
		StructureId = value;
		break;
	      case "Session":
		Session = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// LastStartTime is a float and is set only through this method; for example
	/// SetFloat("LastStartTime", 12.5f) stores 12.5.
	/// </summary>
	public virtual void SetFloat (string columnName, float value)
	{
	      switch (columnName) {
	      case "LastStartTime":
		LastStartTime = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// A double is not narrowed into LastStartTime; SetDouble ignores every name.
	/// </summary>
	public virtual void SetDouble (string columnName, double value)
	{
	}

	public virtual void SetBool (string columnName, bool value)
	{
	}

	/// <summary>
	/// SessionType is the only string column, so no other name is stored here.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "SessionType":
		SessionType = value;
		break;
	      default:
		break;
	      }
	}

	public virtual void SetDateTime (string columnName, DateTime value)
	{
	}

	public virtual void SetByte (string columnName, byte value)
	{
	}

	public virtual void SetSByte (string columnName, sbyte value)
	{
	}

	public virtual void SetInt16 (string columnName, short value)
	{
	}

	public virtual void SetUInt16 (string columnName, ushort value)
	{
	}

	public virtual void SetUInt32 (string columnName, uint value)
	{
	}

	public virtual void SetLong (string columnName, long value)
	{
	}

	public virtual void SetDecimal (string columnName, decimal value)
	{
	}

	public virtual void SetByteArray (string columnName, byte[] value)
	{
	}
	#endregion
    }
}
