using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the user_order_board_record table.
    /// </summary>
    [global::SQLite.Table("user_order_board_record")]
    public class UserOrderBoardRecord : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the user_order_board_record_id.
	/// </summary>
	[global::SQLite.AutoIncrement]
	[global::SQLite.PrimaryKey]
	[global::SQLite.Column("user_order_board_record_id")]
	public int UserOrderBoardRecordId { get; set; }
	
	/// <summary>
	/// Gets or sets the index.
	/// </summary>
	[global::SQLite.Column("index")]
	public int Index { get; set; }
	
	/// <summary>
	/// Gets or sets the character_id.
	/// </summary>
	[global::SQLite.Column("character_id")]
	public int CharacterId { get; set; }
	
	/// <summary>
	/// Gets or sets the remain_cooldown_time.
	/// </summary>
	[global::SQLite.Column("remain_cooldown_time")]
	public int RemainCooldownTime { get; set; }
	
	/// <summary>
	/// Gets or sets the reward_coin.
	/// </summary>
	[global::SQLite.Column("reward_coin")]
	public int RewardCoin { get; set; }
	
	/// <summary>
	/// Gets or sets the reward_xp.
	/// </summary>
	[global::SQLite.Column("reward_xp")]
	public int RewardXp { get; set; }

	#region IDataSetter
	/// <summary>
	/// Assigns an int value by the C# property name, not the SQL column name. "Index" and
	/// "RewardCoin" are accepted; "index" and "reward_coin" are not. All six properties here are
	/// int, so this is the only setter in the class that stores anything.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      // The string switch compares ordinally and is case-sensitive, so "rewardCoin" falls
	      // through to default.
	      switch (columnName) {
	      case "UserOrderBoardRecordId":
		UserOrderBoardRecordId = value;
		break;
	      case "Index":
		Index = value;
		break;
	      case "CharacterId":
		CharacterId = value;
		break;
	      case "RemainCooldownTime":
		RemainCooldownTime = value;
		break;
	      case "RewardCoin":
		RewardCoin = value;
		break;
	      case "RewardXp":
		RewardXp = value;
		break;
	      // Names with no int property here are ignored without error, and the field keeps its
	      // previous value.
	      default:
		break;
	      }
	}

	/// <summary>
	/// No property here is a float, so the value is dropped. The same holds for every empty setter
	/// below.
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
