/*
 * Row model for the adventure_config table, keyed by an indexed structure id. It holds an item
 * count, three float combination multipliers, a cooldown period and an XP award. SetInt and
 * SetFloat assign values by property name and ignore names they do not know. Every other typed
 * setter discards its value, because no property of that type exists.
 */
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("adventure_config")]
	public class AdventureConfig : IDataAccessObject
	{
		public AdventureConfig ()
		{
		}
		/// <summary>
		/// SQLite assigns this key on insert because of AutoIncrement.
		/// </summary>
		[Column("adventure_config_id"),AutoIncrement,PrimaryKey]
		public int AdventureConfigId{ get; set;}
		[Column("structure_id"),Indexed]
		public int StructureId { get; set; }
		[Column("total_item_count")]
		public int TotalItemCount { get; set; }
		[Column("combination_multiplier1")]
		public float CombinationMultiplier1 { get; set; }
		[Column("combination_multiplier2")]
		public float CombinationMultiplier2 { get; set; }
		[Column("combination_multiplier3")]
		public float CombinationMultiplier3 { get; set; }
		[Column("cooldown_period")]
		public int CooldownPeriod { get; set; }
		[Column("earn_xp")]
		public int EarnXp { get; set; }

		#region IDataSetter implementation
		/// <summary>
		/// Handles the five int properties. An int sent under a multiplier name such as
		/// "CombinationMultiplier1" is ignored, not converted, so it must arrive through SetFloat.
		/// </summary>
		public virtual void SetInt (string columnName, int value)
		{
			switch (columnName) {
			case "AdventureConfigId":
				AdventureConfigId = value;
				break;
			case "StructureId":
				StructureId = value;
				break;
			case "TotalItemCount":
				TotalItemCount = value;
				break;
			case "CooldownPeriod":
				CooldownPeriod = value;
				break;
			case "EarnXp":
				EarnXp = value;
				break;
			}
		}

		/// <summary>
		/// Only the three multipliers are floats. This class neither checks nor clamps their
		/// values.
		/// </summary>
		public virtual void SetFloat (string columnName, float value)
		{
			switch (columnName) {
			case "CombinationMultiplier1":
				CombinationMultiplier1 = value;
				break;	
			case "CombinationMultiplier2":
				CombinationMultiplier2 = value;
				break;	
			case "CombinationMultiplier3":
				CombinationMultiplier3 = value;
				break;	
			}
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
