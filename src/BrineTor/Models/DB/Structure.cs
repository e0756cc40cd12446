/*
 * Base mapping for the structure table: a structure's id, type, name, description, a SizeX by
 * SizeZ footprint and three bool flags. Its setters are virtual and switch on property names.
 * SpecialWineTable, SpecialWineStorage and Storage call them first and then handle any columns of
 * their own. A value reaches a property only when both the setter type and the name match, so
 * SetInt("CanMove", 1) does nothing, because only SetBool handles CanMove.
 */
using EvdaFen.Data;
using System;
using SQLite;
namespace BrineTor.Models.DB
{
	[SQLite.Table("structure")]
	public class Structure : IDataAccessObject, IDataSetter
	{
		[SQLite.Column("structure_id"), AutoIncrement, PrimaryKey]
		public int StructureId { get; set ; }
		
		/// <summary>
		/// Indexed without Unique, so many structures can share one type string.
		/// </summary>
		[SQLite.Column("structure_type"), Indexed]
		public string StructureType { get; set ; }
		
		[SQLite.Column("structure_name")]
		public string StructureName { get; set ; }
		
		[SQLite.Column("description")]
		public string Description { get; set ; }
		
		[SQLite.Column("size_x")]
		public int SizeX { get; set ; }
		
		[SQLite.Column("size_z")]
		public int SizeZ { get; set ; }
		
		[SQLite.Column("can_move")]
		public bool CanMove { get; set ; }
		
		[SQLite.Column("need_worker")]
		public bool NeedWorker { get; set ; }
		
		[SQLite.Column("is_special")]
		public bool IsSpecial { get; set ; }
		

		/// <summary>
		/// Structure Configuration
		/// </summary>
		public Structure() { }

		/// <summary>
		/// Subclass overrides pass every name here first, so this switch must keep ignoring names
		/// it does not list.
		/// </summary>
		public virtual void SetInt(string columnName, int value)
		{
			switch (columnName)
			{
				case nameof(StructureId):
					StructureId = value;
					break;
				case nameof(SizeX):
					SizeX = value;
					break;
				case nameof(SizeZ):
					SizeZ = value;
					break;
			}
		}

		/// <summary>
		/// The base has no float or double columns. A subclass that adds one must handle it in its
		/// own override after the base call.
		/// </summary>
		public virtual void SetFloat(string columnName, float value)
		{
		}

		public virtual void SetDouble(string columnName, double value)
		{
		}

		public virtual void SetBool(string columnName, bool value)
		{
			switch (columnName)
			{
				case nameof(CanMove):
					CanMove = value;
					break;
				case nameof(NeedWorker):
					NeedWorker = value;
					break;
				case nameof(IsSpecial):
					IsSpecial = value;
					break;
			}
		}

		/// <summary>
		/// The three text properties are assigned as given, and a null value is stored as null.
		/// </summary>
		public virtual void SetString(string columnName, string value)
		{
			switch (columnName)
			{
				case nameof(StructureType):
					this.StructureType = value;
					break;
				case nameof(StructureName):
					StructureName = value;
					break;
				case nameof(Description):
					Description = value;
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
