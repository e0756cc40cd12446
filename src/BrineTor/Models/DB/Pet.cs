// ReSharper disable InconsistentNaming

namespace BrineTor.Models.DB
{
	using EvdaFen.Data;
	using SQLite;
	
	/// <summary>
	/// Character subtype that adds three int columns, desire structure id, desire item id and
	/// cooldown time, on top of whatever Character stores. Only SetInt has logic of its own; the
	/// other overrides pass straight to the base.
	/// </summary>
	public class Pet : Character, IDataAccessObject, IDataSetter
	{
        #region SQLite.net integration

        /// <summary>
        /// Every int pair goes to Character first and is then checked against this class's own
        /// three names. A name that Character does not handle and that is not listed here is
        /// ignored.
        /// </summary>
        public override void SetInt(string columnName, int value)
        {
            // Because the base call runs before the switch, if both handled the same name, the
            // assignment made here is the one that stays.
            base.SetInt(columnName, value);
            switch (columnName)
            {
                // The two desire ids are indexed columns. A value of 0 is stored like any other,
                // with no check that it refers to an existing row.
                case "DesireStructureId":
                    DesireStructureId = value;
                    break;
                case "DesireItemId":
                    DesireItemId = value;
                    break;
                // CooldownTime is stored as given, with no unit conversion or range check in this
                // class.
                case "CooldownTime":
                    CooldownTime = value;
                    break;
            }
        }

        /// <summary>
        /// Pet adds no float, string or other column, so these overrides only forward to Character.
        /// </summary>
        public override void SetFloat(string columnName, float value)
        {
            base.SetFloat(columnName, value);
        }

        public override void SetDouble(string columnName, double value)
        {
            base.SetDouble(columnName, value);
        }

        public override void SetBool(string columnName, bool value)
        {
            base.SetBool(columnName, value);
        }

        public override void SetString(string columnName, string value)
        {
            base.SetString(columnName, value);
        }

        public override void SetDateTime(string columnName, System.DateTime value)
        {
            base.SetDateTime(columnName, value);
        }

        public override void SetByte(string columnName, byte value)
        {
            base.SetByte(columnName, value);
        }

        public override void SetSByte(string columnName, sbyte value)
        {
            base.SetSByte(columnName, value);
        }

        public override void SetInt16(string columnName, short value)
        {
            base.SetInt16(columnName, value);
        }

        public override void SetUInt16(string columnName, ushort value)
        {
            base.SetUInt16(columnName, value);
        }

        public override void SetUInt32(string columnName, uint value)
        {
            base.SetUInt32(columnName, value);
        }

        public override void SetLong(string columnName, long value)
        {
            base.SetLong(columnName, value);
        }

        public override void SetDecimal(string columnName, decimal value)
        {
            base.SetDecimal(columnName, value);
        }

        public override void SetByteArray(string columnName, byte[] value)
        {
            base.SetByteArray(columnName, value);
        }
        #endregion
        /// <summary>desire_structure_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("desire_structure_id")]
		public int DesireStructureId { get; set; } // desire_structure_id (not-null) 

		/// <summary>desire_item_id: int</summary>
		[global::SQLite.Indexed, global::SQLite.Column("desire_item_id")]
		public int DesireItemId { get; set; } // desire_item_id (not-null) 

		/// <summary>cooldown_time: int</summary>
		[global::SQLite.Column("cooldown_time")]
		public int CooldownTime { get; set; } // cooldown_time (not-null) 
	}
}
// ReSharper restore InconsistentNaming
