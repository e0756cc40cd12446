// ReSharper disable InconsistentNaming

namespace BrineTor.Models.DB
{
	using EvdaFen.Data;
	using SQLite;
	
	/// <summary>
	/// Row type for the order_board_config table, mapped through the SQLite attributes and also
	/// filled column by column through the IDataSetter methods below. Each setter takes a property
	/// name and a value of one CLR type and assigns the matching property. A name not listed in
	/// that setter's switch, or a value passed to a setter with an empty body, leaves the object
	/// unchanged and raises nothing. The setters are virtual, so a derived type can override them
	/// and add its own columns.
	/// </summary>
	[global::SQLite.Table("order_board_config")]
	public class OrderBoardConfig : IDataAccessObject, IDataSetter
	{
        #region SQLite.net integration

        /// <summary>
        /// Stores int-valued columns, keyed by the C# property name rather than the SQL column
        /// name. SetInt("SingleOrderCount", 3) sets SingleOrderCount to 3, while
        /// SetInt("single_order_count", 3) matches no case and does nothing.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            // A C# string switch matches ordinally and is case-sensitive, so "refreshtime" would
            // fall through unmatched.
            switch (columnName)
            {
                // ReSharper disable once StringLiteralTypo
                case "OrderBoardConfigId":
                    // The primary key can be set here too, so a loader can copy the stored id.
                    // AutoIncrement concerns how SQLite assigns the key on insert, not this
                    // assignment.
                    OrderBoardConfigId = value;
                    break;
                // The six order counts run from Single to Hexa, each a separate column with its
                // own case. Adding a seventh tier needs a new property and a new case here.
                case "SingleOrderCount":
                    SingleOrderCount = value;
                    break;
                case "DoubleOrderCount":
                    DoubleOrderCount = value;
                    break;
                case "TripleOrderCount":
                    TripleOrderCount = value;
                    break;
                case "QuadrupleOrderCount":
                    QuadrupleOrderCount = value;
                    break;
                case "PentaOrderCount":
                    PentaOrderCount = value;
                    break;
                case "HexaOrderCount":
                    HexaOrderCount = value;
                    break;
                // RefreshTime is kept as a plain int. This setter does no conversion or range
                // check, and negative values are stored as given.
                case "RefreshTime":
                    RefreshTime = value;
                    break;
                // Min and max effort values exist in pairs for the Single, Double and Triple tiers
                // only. Nothing here checks that a min is not above its max, so a row with min 5
                // and max 2 is kept as is.
                case "SingleMinEffortValue":
                    SingleMinEffortValue = value;
                    break;
                case "SingleMaxEffortValue":
                    SingleMaxEffortValue = value;
                    break;
                case "DoubleMinEffortValue":
                    DoubleMinEffortValue = value;
                    break;
                case "DoubleMaxEffortValue":
                    DoubleMaxEffortValue = value;
                    break;
                case "TripleMinEffortValue":
                    TripleMinEffortValue = value;
                    break;
                case "TripleMaxEffortValue":
                    TripleMaxEffortValue = value;
                    break;
            }
        }

        /// <summary>
        /// Only the four chance columns are float-typed, and they must arrive through this method.
        /// SetDouble below has an empty body, so a chance value passed there would not be stored.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                // Chance values are stored without clamping, so nothing here limits them to a 0 to
                // 1 range or makes them add up to any total.
                case "CoinGroupChance":
                    CoinGroupChance = value;
                    break;
                case "XpGroupChance":
                    XpGroupChance = value;
                    break;
                case "RawItemChance":
                    RawItemChance = value;
                    break;
                case "CraftItemChance":
                    CraftItemChance = value;
                    break;
            }
        }

        /// <summary>
        /// These setters have empty bodies because the table has no column of these types. Any call
        /// to them is a no-op unless a derived class overrides it.
        /// </summary>
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        public virtual void SetString(string columnName, string value) { }
        public virtual void SetDateTime(string columnName, System.DateTime value) { }
        public virtual void SetByte(string columnName, byte value) { }
        public virtual void SetSByte(string columnName, sbyte value) { }
        public virtual void SetInt16(string columnName, short value) { }
        public virtual void SetUInt16(string columnName, ushort value) { }
        public virtual void SetUInt32(string columnName, uint value) { }
        public virtual void SetLong(string columnName, long value) { }
        public virtual void SetDecimal(string columnName, decimal value) { }
        public virtual void SetByteArray(string columnName, byte[] value) { }
        #endregion
        /// <summary>order_board_config_id: int</summary>
		[global::SQLite.AutoIncrement, global::SQLite.Column("order_board_config_id"), global::SQLite.PrimaryKey]
		public int OrderBoardConfigId { get; set; } // order_board_config_id (Primary key) (not-null)

		/// <summary>single_order_count: int</summary>
		[global::SQLite.Column("single_order_count")]
		public int SingleOrderCount { get; set; } // single_order_count (not-null)

		/// <summary>double_order_count: int</summary>
		[global::SQLite.Column("double_order_count")]
		public int DoubleOrderCount { get; set; } // double_order_count (not-null)

		/// <summary>triple_order_count: int</summary>
		[global::SQLite.Column("triple_order_count")]
		public int TripleOrderCount { get; set; } // triple_order_count (not-null)

		/// <summary>quadruple_order_count: int</summary>
		[global::SQLite.Column("quadruple_order_count")]
		public int QuadrupleOrderCount { get; set; } // quadruple_order_count (not-null)

		/// <summary>penta_order_count: int</summary>
		[global::SQLite.Column("penta_order_count")]
		public int PentaOrderCount { get; set; } // penta_order_count (not-null)

		/// <summary>hexa_order_count: int</summary>
		[global::SQLite.Column("hexa_order_count")]
		public int HexaOrderCount { get; set; } // hexa_order_count (not-null)

		/// <summary>refresh_time: int</summary>
		[global::SQLite.Column("refresh_time")]
		public int RefreshTime { get; set; } // refresh_time (not-null)

		/// <summary>coin_group_chance: real</summary>
		[global::SQLite.Column("coin_group_chance")]
		public float CoinGroupChance { get; set; } // coin_group_chance (not-null)

		/// <summary>xp_group_chance: real</summary>
		[global::SQLite.Column("xp_group_chance")]
		public float XpGroupChance { get; set; } // xp_group_chance (not-null)

		/// <summary>single_min_effort_value: int</summary>
		[global::SQLite.Column("single_min_effort_value")]
		public int SingleMinEffortValue { get; set; } // single_min_effort_value (not-null)

		/// <summary>single_max_effort_value: int</summary>
		[global::SQLite.Column("single_max_effort_value")]
		public int SingleMaxEffortValue { get; set; } // single_max_effort_value (not-null)

		/// <summary>double_min_effort_value: int</summary>
		[global::SQLite.Column("double_min_effort_value")]
		public int DoubleMinEffortValue { get; set; } // double_min_effort_value (not-null)

		/// <summary>double_max_effort_value: int</summary>
		[global::SQLite.Column("double_max_effort_value")]
		public int DoubleMaxEffortValue { get; set; } // double_max_effort_value (not-null)

		/// <summary>triple_min_effort_value: int</summary>
		[global::SQLite.Column("triple_min_effort_value")]
		public int TripleMinEffortValue { get; set; } // triple_min_effort_value (not-null)

		/// <summary>triple_max_effort_value: int</summary>
		[global::SQLite.Column("triple_max_effort_value")]
		public int TripleMaxEffortValue { get; set; } // triple_max_effort_value (not-null)

		/// <summary>raw_item_chance: real</summary>
		[global::SQLite.Column("raw_item_chance")]
		public float RawItemChance { get; set; } // raw_item_chance (not-null)

		/// <summary>craft_item_chance: real</summary>
		[global::SQLite.Column("craft_item_chance")]
		public float CraftItemChance { get; set; } // craft_item_chance (not-null)
	}
}
// ReSharper restore InconsistentNaming
