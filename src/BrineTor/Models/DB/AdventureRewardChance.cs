/*
 * Row model for the adventure_reward_chance table. Each row ties an item id and quantity to a
 * structure id and random type, with an unlock level and a float chance. The structure, random
 * type and item columns are indexed. Setters fill the int, float and string properties by property
 * name, and the remaining typed setters do nothing.
 */
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("adventure_reward_chance")]
	public class AdventureRewardChance : IDataAccessObject
	{
		public AdventureRewardChance ()
		{
		}
		/// <summary>
		/// SQLite assigns this key on insert because of AutoIncrement.
		/// </summary>
		[Column("adventure_reward_chance_id"),AutoIncrement,PrimaryKey]
		public int AdventureRewardChanceId{ get; set;}
		[Column("structure_id"),Indexed]
		public int StructureId { get; set; }
		[Column("random_type"),Indexed]
		public string RandomType { get; set; }
		[Column("total_item_count")]
		public int TotalItemCount { get; set; }
		[Column("item_id"),Indexed]
		public int ItemId { get; set; }
		[Column("item_quantity")]
		public int ItemQuantity { get; set; }
		[Column("unlock_level")]
		public int UnlockLevel { get; set; }
		[Column("item_chance")]
		public float ItemChance { get; set; }

		#region IDataSetter implementation
		/// <summary>
		/// Handles the six int properties. Unknown names and names of float or string properties
		/// fall through with no effect.
		/// </summary>
		public virtual void SetInt (string columnName, int value)
		{
			switch (columnName) {
			case "AdventureRewardChanceId":
				AdventureRewardChanceId = value;
				break;
			case "StructureId":
				StructureId = value;
				break;
			case "TotalItemCount":
				TotalItemCount = value;
				break;
			case "ItemId":
				ItemId = value;
				break;
			case "ItemQuantity":
				ItemQuantity = value;
				break;
			case "UnlockLevel":
				UnlockLevel = value;
				break;
			}
		}

		/// <summary>
		/// ItemChance is the only float property. This class does not check its range.
		/// </summary>
		public virtual void SetFloat (string columnName, float value)
		{
			switch (columnName) {
			case "ItemChance":
				ItemChance = value;
				break;
			}
		}

		public virtual void SetDouble (string columnName, double value)
		{
			
		}

		public virtual void SetBool (string columnName, bool value)
		{
			
		}

		/// <summary>
		/// RandomType is the only string property, so any other name is ignored.
		/// </summary>
		public virtual void SetString (string columnName, string value)
		{
			switch (columnName) {
			case "RandomType":
				RandomType = value;
				break;
			}
		}

		public virtual void SetDateTime (string columnName, System.DateTime value)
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
