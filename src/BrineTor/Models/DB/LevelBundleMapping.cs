/*
 * Maps each level to a notify level and two bundle names, one for structures and one for
 * characters. The level itself is the key, so there is at most one row per level. Int fields are
 * filled through SetInt and the two names through SetString. Any other name is ignored.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("level_bundle_mapping")]
	public class LevelBundleMapping : IDataAccessObject
	{
		/// <summary>
		/// This primary key has no AutoIncrement, so the caller must supply the level. Inserting a
		/// second row for a level that already exists breaks the primary key constraint.
		/// </summary>
		[Column ("level"), PrimaryKey]
		public int Level { get; set; }
		[Column ("notify_level")]
		public int NotifyLevel { get; set; }
		[Column ("structure_bundle_name")]
		public string StructureBundleName { get; set; }
		[Column ("character_bundle_name")]
		public string CharacterBundleName { get; set; }

		#region ()IDataSetter implementation
		public virtual void SetInt (string columnName, int value)
		{
			// Only the two int properties are handled here. SetInt("NotifyLevel", 5), for example,
			// sets NotifyLevel to 5.
			switch (columnName) {
			case "Level":
				this.Level = value;
				break;
			case "NotifyLevel":
				this.NotifyLevel = value;
				break;
			}
		}

		/// <summary>
		/// No float, double, bool or other typed properties exist, so this setter and the similar
		/// empty ones do nothing.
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
			// Both bundle names are filled here. A null value is stored unchanged, and no check is
			// made that the name refers to an existing bundle.
			switch (columnName) {
			case "StructureBundleName":
				this.StructureBundleName = value;
				break;
			case "CharacterBundleName":
				this.CharacterBundleName = value;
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
