/*
 * Maps a row of the bubble table, which holds a character ID and several text fields. A loader can
 * fill it by property name through SetInt and SetString. Names that match no property are ignored,
 * and the other typed setters do nothing, so a float or bool value handed to this class is dropped
 * silently.
 */
using System;
using SQLite;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// sqlite-net reads and writes this class against the table named bubble.
    /// </summary>
    [Table("bubble")]
    public class Bubble : IDataAccessObject, IDataSetter
    {
        public Bubble()
        {
        }

        #region Set Column
        /// <summary>
        /// Keys are property names, so the snake-case name "character_id" would not match any case.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch(columnName)
            {
                case "BubbleId":
                    BubbleId = value;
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

        /// <summary>
        /// Covers all four string properties.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch(columnName)
            {
                case "BubbleType":
                    BubbleType = value;
                    break;
                case "Text":
                    Text = value;
                    break;
                case "TextType":
                    TextType = value;
                    break;
                case "AnimationType":
                    AnimationType = value;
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
        [Column("bubble_id"), PrimaryKey, AutoIncrement]
        public int BubbleId { get; set; }

        /// <summary>
        /// CharacterId is indexed, so queries by character can use an index. No foreign key ties it
        /// to the character table.
        /// </summary>
        [Column("character_id"), Indexed]
        public int CharacterId { get; set; }

        [Column("bubble_type"), Indexed]
        public string BubbleType { get; set; }

        [Column("text")]
        public string Text { get; set; }

        [Column("text_type"), Indexed]
        public string TextType { get; set; }

        [Column("animation_type")]
        public string AnimationType { get; set; }

        #endregion
    }
}
