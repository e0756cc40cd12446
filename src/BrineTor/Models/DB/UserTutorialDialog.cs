/*
 * Maps one row of user_tutorial_dialog: an indexed tutorial_name, a state string and a
 * during_transition flag, under an auto-incremented key. Values reach the object through the
 * IDataSetter methods by property name. Unlike most of these tables it needs three setters: SetInt
 * for the key, SetBool for the flag and SetString for the two text fields.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_tutorial_dialog table.
    /// </summary>
    [global::SQLite.Table("user_tutorial_dialog")]
    public class UserTutorialDialog : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_tutorial_dialog_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_tutorial_dialog_id")]
	public int UserTutorialDialogId { get; set; }
	
	/// <summary>
	/// Gets or sets the tutorial_name.
	/// </summary>
	[global::SQLite.Column("tutorial_name")]
	[global::SQLite.Indexed]
	public string TutorialName { get; set; }
	
	/// <summary>
	/// Gets or sets the state.
	/// </summary>
	[global::SQLite.Column("state")]
	public string State { get; set; }
	
	/// <summary>
	/// Gets or sets the during_transition.
	/// </summary>
	[global::SQLite.Column("during_transition")]
	public bool DuringTransition { get; set; }

	#region IDataSetter
	public virtual void SetInt (string columnName, int value)
	{
	      // Only the key is an int. An int sent for "DuringTransition" lands here, matches nothing
	      // and is lost, because the flag is set only through SetBool.
	      switch (columnName) {
	      case "UserTutorialDialogId":
		UserTutorialDialogId = value;
		break;
	      default:
		break;
	      }
	}

	public virtual void SetFloat (string columnName, float value)
	{
	}

	public virtual void SetDouble (string columnName, double value)
	{
	}

	public virtual void SetBool (string columnName, bool value)
	{
	      // An unknown or misspelled name leaves DuringTransition at its default of false.
	      switch (columnName) {
	      case "DuringTransition":
		DuringTransition = value;
		break;
	      default:
		break;
	      }
	}

	public virtual void SetString (string columnName, string value)
	{
	      // Both cases store whatever string arrives, null included, without any check.
	      switch (columnName) {
	      case "TutorialName":
		TutorialName = value;
		break;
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
