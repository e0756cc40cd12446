/*
 * Maps a row of the dialog table: an auto-increment ID, the group it belongs to, an ordering
 * number, a character ID, and animation and text strings. A loader can fill it by property name,
 * using SetInt for the four ints and SetString for the two strings. The other typed setters do
 * nothing, and unknown names are ignored.
 */
using System;
using SQLite;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    [Table("dialog")]
    public class Dialog : IDataAccessObject, IDataSetter
    {
        public Dialog()
        {
        }

        #region Set Column
        public virtual void SetInt(string columnName, int value)
        {
            switch(columnName)
            {
                case "DialogId":
                    DialogId = value;
                    break;
                case "DialogGroupId":
                    DialogGroupId = value;
                    break;
                case "DialogOrder":
                    DialogOrder = value;
                    break;
                case "CharacterId":
                    CharacterId = value;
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
            switch(columnName)
            {
                case "Animation":
                    Animation = value;
                    break;
                case "DialogText":
                    DialogText = value;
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
        [Column("dialog_id"), PrimaryKey, AutoIncrement]
        public int DialogId { get; set; }

        /// <summary>
        /// Indexed, so fetching all rows of one group can use an index. DialogOrder has no index,
        /// so sorting by it within a group does not use one.
        /// </summary>
        [Column("dialog_group_id"), Indexed]
        public int DialogGroupId { get; set; }

        /// <summary>
        /// Nothing here keeps DialogOrder unique within a group, so two rows may share a value.
        /// </summary>
        [Column("dialog_order")]
        public int DialogOrder { get; set; }

        /// <summary>
        /// Indexed like the character ID in the bubble table, and likewise no foreign key is
        /// declared.
        /// </summary>
        [Column("character_id"), Indexed]
        public int CharacterId { get; set; }

        [Column("animation")]
        public string Animation { get; set; }

        [Column("dialog_text")]
        public string DialogText { get; set; }

        #endregion
    }
}
