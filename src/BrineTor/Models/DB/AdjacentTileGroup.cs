/*
 * Row model for the adjacent_tile_group table, where each row links two tile group ids. Both tile
 * group columns are indexed, so a lookup can start from either side. Only SetInt stores data,
 * matching the three int properties by property name, and every other typed setter ignores its
 * input.
 */
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("adjacent_tile_group")]
	public class AdjacentTileGroup : IDataAccessObject
	{
		/// <summary>
		/// SQLite assigns this key on insert. This class does not put the two tile group ids in any
		/// order or check that they differ.
		/// </summary>
		[Column("adjacent_tile_group_id"),
		PrimaryKey,
		AutoIncrement]
		public int AdjacentTileGroupId { get; set; }
		[Column("tile_group_1_id"),
		Indexed]
		public int TileGroup1Id { get; set; }
		[Column("tile_group_2_id"),
		Indexed]
		public int TileGroup2Id { get; set; }

		#region IDataSetter implementation
		/// <summary>
		/// Property names select the target, not column names such as tile_group_1_id. Any other
		/// name is ignored silently.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch(columnName)
			{
			case "AdjacentTileGroupId": AdjacentTileGroupId = value;break;
			case "TileGroup1Id": TileGroup1Id = value;break;
			case "TileGroup2Id": TileGroup2Id = value;break;
			}
		}
		
		public virtual void SetFloat(string columnName, float value)
		{
			
		}
		
		public virtual void SetDouble(string columnName, double value)
		{
			
		}
		
		public virtual void SetBool(string columnName, bool value)
		{
			
		}
		
		public virtual void SetString(string columnName, string value)
		{
			
		}
		
		public virtual void SetDateTime(string columnName, System.DateTime value)
		{
			
		}
		
		public virtual void SetByte(string columnName, byte value)
		{
			
		}
		
		public virtual void SetSByte(string columnName, sbyte value)
		{
			
		}
		
		public virtual void SetInt16(string columnName, short value)
		{
			
		}
		
		public virtual void SetUInt16(string columnName, ushort value)
		{
			
		}
		
		public virtual void SetUInt32(string columnName, uint value)
		{
			
		}
		
		public virtual void SetLong(string columnName, long value)
		{
			
		}
		
		public virtual void SetDecimal(string columnName, decimal value)
		{
			
		}
		
		public virtual void SetByteArray(string columnName, byte[] value)
		{
			
		}
		#endregion
	}
}
