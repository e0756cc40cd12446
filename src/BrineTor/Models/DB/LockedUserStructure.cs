/*
 * Describes a placed structure in the locked_user_structure table: which structure it is, its
 * rating, its x/z position, its rotation and its tile group. sqlite-net uses the attributes. The
 * name-based setters route int fields through SetInt and the two coordinates through SetFloat, so
 * each property is reachable through only one setter.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("locked_user_structure")]
	public class LockedUserStructure : IDataAccessObject
	{
		/// <summary>
		/// SQLite assigns this auto-incremented key on insert.
		/// </summary>
		[Column ("locked_user_structure_id"), PrimaryKey, AutoIncrement]
		public int LockedUserStructureId { get; set; }
		/// <summary>
		/// StructureId, Rating and TileGroupId are each indexed, which speeds up lookups that
		/// filter on any one of them.
		/// </summary>
		[Column ("structure_id"), Indexed]
		public int StructureId { get; set; }
		[Column ("rating"), Indexed]
		public int Rating { get; set; }
		/// <summary>
		/// Only the x and z coordinates are stored, as floats. The record has no y coordinate.
		/// </summary>
		[Column ("position_x")]
		public float PositionX { get; set; }
		[Column ("position_z")]
		public float PositionZ { get; set; }
		/// <summary>
		/// Rotation is an int and is filled through SetInt, not SetFloat.
		/// </summary>
		[Column ("rotation")]
		public int Rotation { get; set; }
		[Column ("tile_group_id"), Indexed]
		public int TileGroupId { get; set; }

		#region ()IDataSetter implementation
		public virtual void SetInt (string columnName, int value)
		{
			// Five int properties are handled here. SetInt("TileGroupId", 4) sets TileGroupId to
			// 4, but SetInt("PositionX", 4) does nothing because the positions are floats.
			switch (columnName) {
			case "LockedUserStructureId":
				this.LockedUserStructureId = value;
				break;
			case "StructureId":
				this.StructureId = value;
				break;
			case "Rating":
				this.Rating = value;
				break;
			case "Rotation":
				this.Rotation = value;
				break;
			case "TileGroupId":
				this.TileGroupId = value;
				break;
			}
		}

		public virtual void SetFloat (string columnName, float value)
		{
			// The positions can be filled only through this method. Sending them to SetDouble
			// instead leaves them at 0, because SetDouble is empty.
			switch (columnName) {
			case "PositionX":
				this.PositionX = value;
				break;
			case "PositionZ":
				this.PositionZ = value;
				break;
			}
		}

		/// <summary>
		/// No double, bool, string or other properties exist, so this setter and the empty ones
		/// after it do nothing.
		/// </summary>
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
