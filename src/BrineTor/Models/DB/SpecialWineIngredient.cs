/*
 * Holds one row of special_wine_ingredient: a StructureId, a numbered Slot and an IngredientType
 * string. Only SetInt and SetString assign anything. SetInt covers the id, StructureId and Slot,
 * and SetString covers IngredientType. Every other typed setter accepts its value and discards it.
 */
using EvdaFen.Data;
using System;
using SQLite;
namespace BrineTor.Models.DB
{
	[SQLite.Table("special_wine_ingredient")]
	public class SpecialWineIngredient : IDataAccessObject, IDataSetter
	{
		[AutoIncrement, PrimaryKey, SQLite.Column("special_wine_ingredient_id")]
		public int SpecialWineIngredientId { get; set ; }
		
		/// <summary>
		/// Indexed makes sqlite-net create an index on structure_id, with no uniqueness, so several
		/// slots can share one structure id.
		/// </summary>
		[Indexed, SQLite.Column("structure_id")]
		public int StructureId { get; set ; }
		
		[SQLite.Column("slot")]
		public int Slot { get; set ; }
		
		[Indexed, SQLite.Column("ingredient_type")]
		public string IngredientType { get; set ; }
		

		/// <summary>
		/// Special Wine Ingredient
		/// </summary>
		public SpecialWineIngredient() { }

		public virtual void SetInt(string columnName, int value)
		{
			// The switch is case-sensitive and uses property names. "Slot" is matched, but the
			// column name "slot" differs only in case and falls through without effect.
			switch (columnName)
			{
				case nameof(SpecialWineIngredientId):
					SpecialWineIngredientId = value;
					break;
				case nameof(StructureId):
					StructureId = value;
					break;
				case nameof(Slot):
					Slot = value;
					break;
			}
		}

		/// <summary>
		/// This type has no float field, so float input is ignored.
		/// </summary>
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
			switch (columnName)
			{
				case nameof(IngredientType):
					this.IngredientType = value;
					break;
			}
		}

		public virtual void SetDateTime(string columnName, DateTime value)
		{
		}


		public virtual void SetByte(string columnName, Byte value)
		{
		}

		public virtual void SetSByte(string columnName, SByte value)
		{
		}

		public virtual void SetInt16(string columnName, Int16 value)
		{
		}

		public virtual void SetUInt16(string columnName, UInt16 value)
		{
		}

		public virtual void SetUInt32(string columnName, UInt32 value)
		{
		}

		public virtual void SetLong(string columnName, Int64 value)
		{
		}

		public virtual void SetDecimal(string columnName, Decimal value)
		{
		}

		public virtual void SetByteArray(string columnName, Byte[] value)
		{
		}
	}
}
