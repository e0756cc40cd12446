/*
 * A row of user_achievement: the progress and state of one achievement, keyed by an
 * auto-incremented id and indexed on achievement_id. Its IDataSetter methods assign by property
 * name. SetInt fills the three ints and SetString fills State; the setters for other types ignore
 * their input.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_achievement table.
    /// </summary>
    [global::SQLite.Table("user_achievement")]
    public class UserAchievement : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_achievement_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_achievement_id")]
	public int UserAchievementId { get; set; }
	
	/// <summary>
	/// Gets or sets the achievement_id.
	/// </summary>
	[global::SQLite.Column("achievement_id")]
	[global::SQLite.Indexed]
	public int AchievementId { get; set; }
	
	/// <summary>
	/// Gets or sets the current_progress.
	/// </summary>
	[global::SQLite.Column("current_progress")]
	public int CurrentProgress { get; set; }
	
	/// <summary>
	/// Gets or sets the state.
	/// </summary>
	[global::SQLite.Column("state")]
	public string State { get; set; }

	#region IDataSetter
	/// <summary>
	/// The primary key is assigned here like any other column, so a row filled this way carries the
	/// id that is passed in.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UserAchievementId":
		UserAchievementId = value;
		break;
	      case "AchievementId":
		AchievementId = value;
		break;
	      case "CurrentProgress":
		CurrentProgress = value;
		break;
	      // Names with no matching property, including column-style names such as
	      // "current_progress", are ignored without error.
	      default:
		break;
	      }
	}

	/// <summary>
	/// State is the only non-int column here, so this setter and the other non-int setters except
	/// SetString do nothing.
	/// </summary>
	public virtual void SetFloat (string columnName, float value)
	{
	}

	public virtual void SetDouble (string columnName, double value)
	{
	}

	public virtual void SetBool (string columnName, bool value)
	{
	}

	public virtual void SetString (string columnName, string value)
	{
	      // State is free text; any string passed with the name "State" is stored as given, null
	      // included.
	      switch (columnName) {
	      case "State":
		State = value;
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
