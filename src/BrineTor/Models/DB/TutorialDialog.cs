using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the tutorial_dialog table.
    /// </summary>
    [global::SQLite.Table("tutorial_dialog")]
    public class TutorialDialog : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the tutorial_name.
	/// </summary>
	[global::SQLite.Column("tutorial_name")]
	[global::SQLite.Indexed]
	public string TutorialName { get; set; }
	
	/// <summary>
	/// Gets or sets the tutorial_prerequisite.
	/// </summary>
	[global::SQLite.Column("tutorial_prerequisite")]
	public string TutorialPrerequisite { get; set; }
	
	/// <summary>
	/// Gets or sets the unlock_level.
	/// </summary>
	[global::SQLite.Column("unlock_level")]
	public int UnlockLevel { get; set; }
	
	/// <summary>
	/// Gets or sets the character_id.
	/// </summary>
	[global::SQLite.Column("character_id")]
	public int CharacterId { get; set; }
	
	/// <summary>
	/// Gets or sets the animation.
	/// </summary>
	[global::SQLite.Column("animation")]
	public string Animation { get; set; }
	
	/// <summary>
	/// Gets or sets the dialog_text.
	/// </summary>
	[global::SQLite.Column("dialog_text")]
	public string DialogText { get; set; }
	
	/// <summary>
	/// Gets or sets the is_check_point.
	/// </summary>
	[global::SQLite.Column("is_check_point")]
	public bool IsCheckPoint { get; set; }
	
	/// <summary>
	/// Gets or sets the finish_close_dialog.
	/// </summary>
	[global::SQLite.Column("finish_close_dialog")]
	public bool FinishCloseDialog { get; set; }

	#region IDataSetter
	/// <summary>
	/// Only UnlockLevel and CharacterId take ints, and the keys are property names, so
	/// "unlock_level" is ignored. This class has no primary key attribute; only TutorialName is
	/// indexed.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "UnlockLevel":
		UnlockLevel = value;
		break;
	      case "CharacterId":
		CharacterId = value;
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

	/// <summary>
	/// IsCheckPoint and FinishCloseDialog stay false when a row never calls this for them.
	/// </summary>
	public virtual void SetBool (string columnName, bool value)
	{
	      switch (columnName) {
	      case "IsCheckPoint":
		IsCheckPoint = value;
		break;
	      case "FinishCloseDialog":
		FinishCloseDialog = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// Null values are stored as given, so TutorialPrerequisite, Animation or DialogText can be
	/// null after a load. Readers of these properties have to allow for that.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "TutorialName":
		TutorialName = value;
		break;
	      case "TutorialPrerequisite":
		TutorialPrerequisite = value;
		break;
	      case "Animation":
		Animation = value;
		break;
	      case "DialogText":
		DialogText = value;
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
