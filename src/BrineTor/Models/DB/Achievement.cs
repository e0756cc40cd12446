/*
 * Row model for the achievement table, mapped through SQLite attributes and also fillable one
 * value at a time through the IDataAccessObject setters. Each typed setter switches on the
 * property name, not the SQL column name, so "StarLevel" works and "star_level" does not. A name
 * the switch does not list is ignored and raises no error. Only the int, bool and string setters
 * have cases, matching the property types, and every other typed setter discards its value.
 */
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("achievement")]
	public class Achievement : IDataAccessObject
	{
		public Achievement ()
		{
		}

		/// <summary>
		/// SQLite assigns this key on insert because of AutoIncrement, so a new row can leave it at
		/// 0.
		/// </summary>
		[Column("achievement_id"),AutoIncrement,PrimaryKey]
		public int AchievementId{ get; set;}
		[Column("order_id")]
		public int OrderId { get; set; }
		[Column("name")]
		public string Name { get; set; }
		[Column("star_level")]
		public int StarLevel { get; set; }
		[Column("action_type")]
		public string ActionType { get; set; }
		[Column("reference_type")]
		public string ReferenceType { get; set; }
		[Column("type_name")]
		public string TypeName { get; set; }
		[Column("description")]
		public string Description { get; set; }
		[Column("keep_record")]
		public bool KeepRecord { get; set; }
		[Column("amount")]
		public int Amount { get; set; }
		[Column("level")]
		public int Level { get; set; }
		[Column("gem_reward")]
		public int GemReward { get; set; }
		[Column("level_reward")]
		public int LevelReward { get; set; }
		[Column("period")]
		public int Period { get; set; }
		[Column("google_achievement_id")]
		public string GoogleAchievementId { get; set; }
		[Column("apple_achievement_id")]
		public string AppleAchievementId { get; set; }
		[Column("amazon_achievement_id")]
		public string AmazonAchievementId { get; set; }
		[Column("icon_path")]
		public string IconPath { get; set; }

		#region IDataSetter implementation
		/// <summary>
		/// Covers the eight int properties. A string property name such as "Name" or an unknown
		/// name leaves the object unchanged, and the value is not converted to another type.
		/// </summary>
		public virtual void SetInt (string columnName, int value)
		{
			switch (columnName)
			{
			case "AchievementId": AchievementId = value; break;
			case "OrderId": OrderId = value; break;
			case "StarLevel": StarLevel = value; break;
			case "Amount": Amount = value; break;
			case "Level": Level = value; break;
			case "GemReward": GemReward = value; break;
			case "LevelReward": LevelReward = value; break;
			case "Period": Period = value; break;
			}
		}

		/// <summary>
		/// The class has no float, double, date, byte, short, unsigned, long, decimal or byte array
		/// properties, so this setter and those below it have nothing to assign. They are virtual,
		/// so a subclass can add cases.
		/// </summary>
		public virtual void SetFloat (string columnName, float value)
		{
		
		}

		public virtual void SetDouble (string columnName, double value)
		{
		
		}

		/// <summary>
		/// KeepRecord is the only bool property, so it is the only case.
		/// </summary>
		public virtual void SetBool (string columnName, bool value)
		{
			switch (columnName)
			{
			case "KeepRecord": KeepRecord = value; break;
			}
		}

		/// <summary>
		/// Covers all nine string properties; the value is assigned unchanged, including null.
		/// </summary>
		public virtual void SetString (string columnName, string value)
		{
			switch (columnName)
			{
			case "Name": Name = value; break;
			case "ActionType": ActionType = value; break;
			case "ReferenceType": ReferenceType = value; break;
			case "TypeName": TypeName = value; break;
			case "Description": Description = value; break;
			case "GoogleAchievementId": GoogleAchievementId = value; break;
			case "AppleAchievementId": AppleAchievementId = value; break;
			case "AmazonAchievementId": AmazonAchievementId = value; break;
			case "IconPath": IconPath = value; break;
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
