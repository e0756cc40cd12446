/*
 * A Structure row extended with coin and gem rewards, a removal time and removal XP. Each
 * IDataSetter override first passes the value to Structure's setter, which fills the shared
 * columns. SetInt then also fills the four added int columns, while the other overrides only
 * forward.
 */
using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// A structure that is removed for coins and gems.
    /// </summary>
    public class TreasureBox : Structure
    {
	
	/// <summary>
	/// Gets or sets the earn_coin.
	/// </summary>
	[global::SQLite.Column("earn_coin")]
	public int EarnCoin { get; set; }
	
	/// <summary>
	/// Gets or sets the earn_gem.
	/// </summary>
	[global::SQLite.Column("earn_gem")]
	public int EarnGem { get; set; }
	
	/// <summary>
	/// Gets or sets the remove_period.
	/// </summary>
	[global::SQLite.Column("remove_period")]
	public int RemovePeriod { get; set; }
	
	/// <summary>
	/// Gets or sets the remove_xp.
	/// </summary>
	[global::SQLite.Column("remove_xp")]
	public int RemoveXp { get; set; }

	#region IDataSetter
	/// <summary>
	/// Both steps run for every name: base handles any Structure column with that name, then the
	/// switch checks the added ones. A name unknown to both changes nothing.
	/// </summary>
	public override void SetInt (string columnName, int value)
	{
	      // Calling base first keeps the Structure fields loading for this subtype; without this
	      // call they would not be set through this path.
	      base.SetInt (columnName, value);
	      switch (columnName) {
	      case "EarnCoin":
		EarnCoin = value;
		break;
	      case "EarnGem":
		EarnGem = value;
		break;
	      case "RemovePeriod":
		RemovePeriod = value;
		break;
	      case "RemoveXp":
		RemoveXp = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// These overrides only forward to Structure because every added column is an int. A new float
	/// or string column would be matched here, after the base call.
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
