/*
 * Maps a row of the drop_chance_zone table: an auto-increment key and four int zone columns. Only
 * SetInt assigns anything, matching the five int property names, and all other setters ignore
 * their input.
 */
using System;
using SQLite;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    [Table("drop_chance_zone")]
    public class DropChanceZone : IDataAccessObject, IDataSetter
    {
        public DropChanceZone()
        {
        }

        #region Set Column
        public virtual void SetInt(string columnName, int value)
        {
            switch(columnName)
            {
                case "DropChanceZoneId":
                    DropChanceZoneId = value;
                    break;
                // Each case sets one property. Nothing checks the four zone values against each
                // other, so their order and range depend entirely on the stored data.
                case "RareChanceZone":
                    RareChanceZone = value;
                    break;
                case "StartChanceZone":
                    StartChanceZone = value;
                    break;
                case "HighChanceZone":
                    HighChanceZone = value;
                    break;
                case "NoChanceZone":
                    NoChanceZone = value;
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
        [Column("drop_chance_zone_id"), PrimaryKey, AutoIncrement]
        public int DropChanceZoneId { get; set; }

        /// <summary>
        /// None of the zone columns is indexed, so a query that filters on one of them gets no
        /// index to use.
        /// </summary>
        [Column("rare_chance_zone")]
        public int RareChanceZone { get; set; }

        [Column("start_chance_zone")]
        public int StartChanceZone { get; set; }

        [Column("high_chance_zone")]
        public int HighChanceZone { get; set; }

        [Column("no_chance_zone")]
        public int NoChanceZone { get; set; }
        #endregion
    }
}
