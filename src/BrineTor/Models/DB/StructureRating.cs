using System;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// Represents data from the structure_rating table.
    /// </summary>
    [global::SQLite.Table("structure_rating")]
    public class StructureRating : IDataAccessObject, global::SQLite.IDataSetter
    {
	
	/// <summary>
	/// Gets or sets the structure_id.
	/// </summary>
	[global::SQLite.Column("structure_id")]
	[global::SQLite.Indexed]
	public int StructureId { get; set; }
	
	/// <summary>
	/// Gets or sets the rating.
	/// </summary>
	[global::SQLite.Column("rating")]
	public int Rating { get; set; }
	
	/// <summary>
	/// Gets or sets the unlock_level.
	/// </summary>
	[global::SQLite.Column("unlock_level")]
	public int UnlockLevel { get; set; }
	
	/// <summary>
	/// Gets or sets the upgrade_coin.
	/// </summary>
	[global::SQLite.Column("upgrade_coin")]
	public int UpgradeCoin { get; set; }
	
	/// <summary>
	/// Gets or sets the upgrade_gem.
	/// </summary>
	[global::SQLite.Column("upgrade_gem")]
	public int UpgradeGem { get; set; }
	
	/// <summary>
	/// Gets or sets the upgrade_period.
	/// </summary>
	[global::SQLite.Column("upgrade_period")]
	public int UpgradePeriod { get; set; }
	
	/// <summary>
	/// Gets or sets the earn_xp.
	/// </summary>
	[global::SQLite.Column("earn_xp")]
	public int EarnXp { get; set; }
	
	/// <summary>
	/// Gets or sets the spot_count.
	/// </summary>
	[global::SQLite.Column("spot_count")]
	public int SpotCount { get; set; }
	
	/// <summary>
	/// Gets or sets the storage_count.
	/// </summary>
	[global::SQLite.Column("storage_count")]
	public int StorageCount { get; set; }
	
	/// <summary>
	/// Gets or sets the resort_capacity.
	/// </summary>
	[global::SQLite.Column("resort_capacity")]
	public int ResortCapacity { get; set; }
	
	/// <summary>
	/// Gets or sets the icon_path.
	/// </summary>
	[global::SQLite.Column("icon_path")]
	public string IconPath { get; set; }
	
	/// <summary>
	/// Gets or sets the bundle_name.
	/// </summary>
	[global::SQLite.Column("bundle_name")]
	public string BundleName { get; set; }
	
	/// <summary>
	/// Gets or sets the prefab_path.
	/// </summary>
	[global::SQLite.Column("prefab_path")]
	public string PrefabPath { get; set; }

	#region IDataSetter
	/// <summary>
	/// Ten integer columns are set here by property name. Names such as "spot_count" or unknown
	/// names are ignored.
	/// </summary>
	public virtual void SetInt (string columnName, int value)
	{
	      switch (columnName) {
	      case "StructureId":
		StructureId = value;
		break;
	      case "Rating":
		Rating = value;
		break;
	      case "UnlockLevel":
		UnlockLevel = value;
		break;
	      case "UpgradeCoin":
		UpgradeCoin = value;
		break;
	      case "UpgradeGem":
		UpgradeGem = value;
		break;
	      case "UpgradePeriod":
		UpgradePeriod = value;
		break;
	      case "EarnXp":
		EarnXp = value;
		break;
	      case "SpotCount":
		SpotCount = value;
		break;
	      case "StorageCount":
		StorageCount = value;
		break;
	      case "ResortCapacity":
		ResortCapacity = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// There are no float columns here, so the value is dropped.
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

	/// <summary>
	/// The three text columns are matched by property name, not by their column names.
	/// </summary>
	public virtual void SetString (string columnName, string value)
	{
	      switch (columnName) {
	      case "IconPath":
		IconPath = value;
		break;
	      case "BundleName":
		BundleName = value;
		break;
	      case "PrefabPath":
		PrefabPath = value;
		break;
	      default:
		break;
	      }
	}

	/// <summary>
	/// There are no date columns here; the call does nothing.
	/// </summary>
	public virtual void SetDateTime (string columnName, DateTime value)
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
