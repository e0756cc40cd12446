using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// A structure that provides wine crafting materials
    /// </summary>
    public class Resource : Structure
    {
	
	/// <summary>
	/// Gets or sets the search_period.
	/// </summary>
	/// <remarks>
	/// This is the amount of time in seconds it takes to search for resources at this structure.  This time starts from the time the user started searching.
	/// </remarks>
	[global::SQLite.Column("search_period")]
	public int SearchPeriod { get; set; }
	
	/// <summary>
	/// Gets or sets the cooldown_period.
	/// </summary>
	///  <remarks>
	/// This is the amount of time that the structure is on cooldown until it can produce its resources.  This time starts when the user has finished searching.
	/// </remarks>
	[global::SQLite.Column("cooldown_period")]
	public int CooldownPeriod { get; set; }
	
	/// <summary>
	/// Gets or sets the search_xp.
	/// </summary>
	/// <remarks>
	/// The amount of xP earned when someone searches this structure (regardless of whether or not they got any resources).  May be negative.
	/// </remarks>
	[global::SQLite.Column("search_xp")]
	public int SearchXp { get; set; }
	
	/// <summary>
	/// Gets or sets the earn_gem.
	/// </summary>
	/// <remarks>
	/// The amount of gems earned on searching this structure (regardless of whether or not they got any resources).  Should be negative.  0 indicates that this structure cannot earn gems
	/// </remarks>
	[global::SQLite.Column("earn_gem")]
	public int EarnGem { get; set; }

	#region IDataSetter
	/// <summary>
	/// Structure's setter runs first with the same name and value, and then this switch handles the
	/// four resource columns. A name that neither of them matches is dropped.
	/// </summary>
	public override void SetInt (string columnName, int value)
	{
	      base.SetInt (columnName, value);

	      switch (columnName) {
	      // The search time and the cooldown run one after the other. With SearchPeriod 60 and
	      // CooldownPeriod 300, resources become available 360 seconds after the search began.
	      case "SearchPeriod":
		SearchPeriod = value;
		break;
	      case "CooldownPeriod":
		CooldownPeriod = value;
		break;
	      case "SearchXp":
		SearchXp = value;
		break;
	      // The value is stored as given, and nothing here enforces the sign that the remarks ask
	      // for. A value of 0 means the structure earns no gems.
	      case "EarnGem":
		EarnGem = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// Resources add no columns of these types, so each override only forwards to Structure.
	/// Dropping a base call would stop the inherited columns of that type from being set through
	/// this interface.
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
