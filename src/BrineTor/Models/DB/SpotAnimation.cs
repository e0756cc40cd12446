/*
 * Holds one row of spot_animation: a StructureId and three text fields, SpotInfo, Attachment and
 * BoneName. SetInt assigns the two ids and SetString assigns the three strings, each matched by C#
 * property name. Every other typed setter ignores its value.
 */
using EvdaFen.Data;
using System;
using SQLite;
namespace BrineTor.Models.DB
{
	[SQLite.Table("spot_animation")]
	public class SpotAnimation : IDataAccessObject, IDataSetter
	{
		/// <summary>
		/// SQLite generates this key on insert. StructureId below is indexed but not unique, so one
		/// structure id can appear on several rows.
		/// </summary>
		[SQLite.Column("spot_animation_id"), PrimaryKey, AutoIncrement]
		public int SpotAnimationId { get; set ; }
		
		[Indexed, SQLite.Column("structure_id")]
		public int StructureId { get; set ; }
		
		[SQLite.Column("spot_info")]
		public string SpotInfo { get; set ; }
		
		[SQLite.Column("attachment")]
		public string Attachment { get; set ; }
		
		[SQLite.Column("bone_name")]
		public string BoneName { get; set ; }
		

		/// <summary>
		/// SpotAnimation
		/// </summary>
		public SpotAnimation() { }

		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case nameof(SpotAnimationId):
					SpotAnimationId = value;
					break;
				case nameof(StructureId):
					StructureId = value;
					break;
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
			// Strings are stored as given, with no parsing or null check, so a null value makes
			// the matched property null.
			switch (columnName)
			{
				case nameof(SpotInfo):
					SpotInfo = value;
					break;
				case nameof(Attachment):
					Attachment = value;
					break;
				case nameof(BoneName):
					BoneName = value;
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
