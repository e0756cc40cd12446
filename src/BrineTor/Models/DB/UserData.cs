using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_data table.
    /// </summary>
    [global::SQLite.Table("user_data")]
    public class UserData : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_data_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_data_id")]
	public int UserDataId { get; set; }
	
	/// <summary>
	/// Gets or sets the user_level.
	/// </summary>
	[global::SQLite.Column("user_level")]
	public int UserLevel { get; set; }
	
	/// <summary>
	/// Gets or sets the user_xp.
	/// </summary>
	[global::SQLite.Column("user_xp")]
	public int UserXp { get; set; }
	
	/// <summary>
	/// Gets or sets the game_time.
	/// </summary>
	[global::SQLite.Column("game_time")]
	public float GameTime { get; set; }
	
	/// <summary>
	/// Gets or sets the drop_sequence_count.
	/// </summary>
	[global::SQLite.Column("drop_sequence_count")]
	public int DropSequenceCount { get; set; }
	
	/// <summary>
	/// Gets or sets the inited.
	/// </summary>
	[global::SQLite.Column("inited")]
	public bool Inited { get; set; }
	
	/// <summary>
	/// Gets or sets the launch_time.
	/// </summary>
	[global::SQLite.Column("launch_time")]
	public DateTime LaunchTime { get; set; }
	
	/// <summary>
	/// Gets or sets the sign_out_time.
	/// </summary>
	[global::SQLite.Column("sign_out_time")]
	public DateTime SignOutTime { get; set; }
	
	/// <summary>
	/// Gets or sets the launch_version.
	/// </summary>
	[global::SQLite.Column("launch_version")]
	public string LaunchVersion { get; set; }

	#region IDataSetter
	/// <summary>
	/// Keys are property names such as "UserXp", not column names like "user_xp". An unknown,
	/// misspelled or null name is ignored without error. Renaming a property without renaming its
	/// case here leaves that field at its default.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserDataId":
		UserDataId = value;
		break;
	      case "UserLevel":
		UserLevel = value;
		break;
	      case "UserXp":
		UserXp = value;
		break;
	      case "DropSequenceCount":
		DropSequenceCount = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// GameTime is a float and is filled only here. The same name passed to SetDouble is discarded.
	/// </summary>
	public virtual void SetFloat (string columnName, float value)
	{
	      switch (columnName) {
	      case "GameTime":
		GameTime = value;
		break;
	      default:
		break;
	      }
	}

	public virtual void SetDouble (string columnName, double value)
	{
	}

	/// <summary>
	/// Inited is filled only through this setter. An int such as 0 or 1 sent to SetInt under
	/// "Inited" is ignored.
	/// </summary>
	public virtual void SetBool (string columnName, bool value)
	{
	      switch (columnName) {
	      case "Inited":
		Inited = value;
		break;
	      default:
		break;
	      }
	}

	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "LaunchVersion":
		LaunchVersion = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// Both times are stored exactly as passed, and their DateTime Kind is left unchanged.
	/// </summary>
	public virtual void SetDateTime (string columnName, DateTime value)
	{
	      switch (columnName) {
	      case "LaunchTime":
		LaunchTime = value;
		break;
	      case "SignOutTime":
		SignOutTime = value;
		break;
	      default:
		break;
	      }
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
