using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// A dialogue bubble that can be shown by a specail wine dealer
    /// </summary>
    public class SpecialWineDealerBubble : Bubble
    {
	
	/// <summary>
	/// Gets or sets the action_type.
	/// </summary>
	/// <remarks>
	/// The action_type determines when to offer this bubble.  The meanings are as follows:
	/// 
	/// * 'new player' - offer this bubble to new players right away
	/// * 'intro' - offer this bubble to players when they transition in to fulfilling orders
	/// * 'special order' - offer this bubble when offering the play a special order
	/// * 'out of items' - offer this bubble when the player doesn't have the items for a special order
	/// * 'successs' - offer this bubble when they successfully complete a special order
	/// </remarks>
	[global::SQLite.Column("action_type")]
	[global::SQLite.Indexed]
	public string ActionType { get; set; }
	
	/// <summary>
	/// Gets or sets the haggle.
	/// </summary>
	/// <remarks>
	/// The haggle level that the user's haggle matches from 0-4.
	/// </remarks>
	[global::SQLite.Column("haggle")]
	public int Haggle { get; set; }

	#region IDataSetter
	/// <summary>
	/// Bubble's setter runs first, and then Haggle is handled here. Haggle is stored without a
	/// range check, so a value outside 0 to 4 is kept as given.
	/// </summary>
	public override void SetInt (string columnName, int value)
	{
	      base.SetInt (columnName, value);

	      switch (columnName) {
	      case "Haggle":
		Haggle = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// The bubble adds no columns of these types, so these overrides only forward to Bubble.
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

	/// <summary>
	/// Bubble's string columns are set first, and then ActionType. The value is kept exactly as
	/// given, with no trimming or case change, so it must match a listed action type exactly.
	/// </summary>
	public override void SetString (string columnName, string value)
	{
	      base.SetString (columnName, value);

	      switch (columnName) {
	      case "ActionType":
		this.ActionType = value;
		break;
	      default:
		break;
	      }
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
