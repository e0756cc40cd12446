/*
 * Maps one row of the order_board_character table: an id, a character name and an icon path. The
 * id is filled through SetInt and the two strings through SetString. Names outside these cases,
 * and every other value type, are ignored.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("order_board_character")]
	public class OrderBoardCharacter : IDataAccessObject
	{
		/// <summary>
		/// SQLite assigns this auto-incremented key on insert.
		/// </summary>
		[Column ("order_board_character_id"), PrimaryKey, AutoIncrement]
		public int OrderBoardCharacterId { get; set; }
		[Column ("character_name")]
		public string CharacterName { get; set; }
		/// <summary>
		/// The path is stored as plain text. Nothing here checks that it points to an existing
		/// icon.
		/// </summary>
		[Column ("icon_path")]
		public string IconPath { get; set; }

		#region ()IDataSetter implementation
		public virtual void SetInt (string columnName, int value)
		{
			// The id is the only int property. SetInt("OrderBoardCharacterId", 3) sets it to 3.
			switch (columnName) {
			case "OrderBoardCharacterId":
				this.OrderBoardCharacterId = value;
				break;
			}
		}

		/// <summary>
		/// This setter and the other empty ones have no matching properties, so their input is
		/// dropped.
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
			// Both strings are filled here, and a null value is assigned unchanged.
			switch (columnName) {
			case "CharacterName":
				this.CharacterName = value;
				break;
			case "IconPath":
				this.IconPath = value;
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

		public virtual void SetInt16 (string columnName, Int16 value)
		{
		}

		public virtual void SetUInt16 (string columnName, UInt16 value)
		{
		}

		public virtual void SetUInt32 (string columnName, UInt32 value)
		{
		}

		public virtual void SetLong (string columnName, Int64 value)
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
