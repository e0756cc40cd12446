/*
 * Maps a row of the character table: names and descriptive text, unlock and price integers, a
 * CanBuy flag, and icon, bundle and prefab paths. Values can also be filled by property name
 * through SetInt, SetBool and SetString, which together cover every property. The remaining typed
 * setters are empty, and unknown names change nothing.
 */
using System;
using SQLite;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    [Table("character")]
    public class Character : IDataAccessObject, IDataSetter
    {
        public Character()
        {
        }

        #region Set Column
        /// <summary>
        /// BuyCoin and BuyGem are separate ints. Nothing here requires either to be positive or
        /// allows only one of them to be set.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch(columnName)
            {
                case "CharacterId":
                    CharacterId = value;
                    break;
                case "UnlockLevel":
                    UnlockLevel = value;
                    break;
                case "UnlockStructureId":
                    UnlockStructureId = value;
                    break;
                case "BuyCoin":
                    BuyCoin = value;
                    break;
                case "BuyGem":
                    BuyGem = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value)
        {
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// This is the only typed setter besides SetInt and SetString with a case. If CanBuy were
        /// sent to SetInt instead, it would be ignored because no int case matches it.
        /// </summary>
        public virtual void SetBool (string columnName, bool value)
        {
            switch(columnName)
            {
                case "CanBuy":
                    CanBuy = value;
                    break;
            }
        }

        public virtual void SetString(string columnName, string value)
        {
            switch(columnName)
            {
                case "CharacterType":
                    CharacterType = value;
                    break;
                case "CharacterName":
                    CharacterName = value;
                    break;
                case "Description":
                    Description = value;
                    break;
                case "Gender":
                    Gender = value;
                    break;
                case "IconPath":
                    IconPath = value;
                    break;
                case "BundleName":
                    BundleName = value;
                    break;
                case "PrefabPath":
                    PrefabPath = value;
                    break;
            }
        }

        public virtual void SetDateTime(string columnName, DateTime value)
        {
        }

        public virtual void SetByte(string columnName, byte value)
        {
        }

        public virtual void SetSByte(string columnName, sbyte value)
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

        #region Columns
        /// <summary>
        /// Primary key that SQLite assigns on insert.
        /// </summary>
        [Column("character_id"), PrimaryKey, AutoIncrement]
        public int CharacterId { get; set; }

        [Column("character_type"), Indexed]
        public string CharacterType { get; set; }

        [Column("character_name")]
        public string CharacterName { get; set; }

        [Column("description")]
        public string Description { get; set; }

        [Column("gender"), Indexed]
        public string Gender { get; set; }

        [Column("unlock_level")]
        public int UnlockLevel { get; set; }

        /// <summary>
        /// Indexed for lookups by this ID. The class does not check that the ID refers to an
        /// existing row.
        /// </summary>
        [Column("unlock_structure_id"), Indexed]
        public int UnlockStructureId { get; set; }

        [Column("buy_coin")]
        public int BuyCoin { get; set; }

        [Column("buy_gem")]
        public int BuyGem { get; set; }

        /// <summary>
        /// sqlite-net stores this as an integer column holding 0 or 1, since SQLite has no boolean
        /// type.
        /// </summary>
        [Column("can_buy")]
        public bool CanBuy { get; set; }

        /// <summary>
        /// The three path strings are stored as given, and no format is checked.
        /// </summary>
        [Column("icon_path")]
        public string IconPath { get; set; }

        [Column("bundle_name")]
        public string BundleName { get; set; }

        [Column("prefab_path")]
        public string PrefabPath { get; set; }
        #endregion
    }
}
