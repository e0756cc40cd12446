/*
 * A Character row extended with a stay period and an earned item id. Every IDataSetter override
 * hands the value to Character's setter first. SetInt then also matches StayPeriod and EarnItemId,
 * while the other overrides only forward to Character.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// A guest who visits only once.
    /// </summary>
    public class UniqueGuest : Character
    {
	
	/// <summary>
	/// Gets or sets the stay_period.
	/// </summary>
	[global::SQLite.Column("stay_period")]
	public int StayPeriod { get; set; }
	
	/// <summary>
	/// Gets or sets the earn_item_id.
	/// </summary>
	[global::SQLite.Column("earn_item_id")]
	public int EarnItemId { get; set; }

	#region IDataSetter
	public override void SetInt (string columnName, int value)
	{
	      // The base call comes first, so Character's own int columns still load for this subtype;
	      // without it they would not be set through this path.
	      base.SetInt (columnName, value);
	      // A name that only Character knows is set by the base call and then falls to default
	      // here. "StayPeriod" passes through the base call and is set here.
	      switch (columnName) {
	      case "StayPeriod":
		StayPeriod = value;
		break;
	      case "EarnItemId":
		EarnItemId = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// Forward-only: this subtype adds no float, string or other non-int column, so the base setter
	/// does all the work.
	/// </summary>
	public override void SetFloat (string columnName, float value)
	{
	      base.SetFloat (columnName, value);
	}

	public override void SetDouble (string columnName, double value)
	{
	      base.SetDouble (columnName, value);
	}

	public override void SetBool (string columnName, bool value)
	{
	      base.SetBool (columnName, value);
	}

	public override void SetString (string columnName, string value)
	{
	      base.SetString (columnName, value);
	}

	public override void SetDateTime (string columnName, DateTime value)
	{
	      base.SetDateTime (columnName, value);
	}

	public override void SetByte (string columnName, byte value)
	{
	      base.SetByte (columnName, value);
	}

	public override void SetSByte (string columnName, sbyte value)
	{
	      base.SetSByte (columnName, value);
	}

	public override void SetInt16 (string columnName, short value)
	{
	      base.SetInt16 (columnName, value);
	}

	public override void SetUInt16 (string columnName, ushort value)
	{
	      base.SetUInt16 (columnName, value);
	}

	public override void SetUInt32 (string columnName, uint value)
	{
	      base.SetUInt32 (columnName, value);
	}

	public override void SetLong (string columnName, long value)
	{
	      base.SetLong (columnName, value);
	}

	public override void SetDecimal (string columnName, decimal value)
	{
	      base.SetDecimal (columnName, value);
	}

	public override void SetByteArray (string columnName, byte[] value)
	{
	      base.SetByteArray (columnName, value);
	}
	#endregion
    }
}
