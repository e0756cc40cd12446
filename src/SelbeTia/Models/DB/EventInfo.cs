/*
 * Maps each row of the SQLite table event_info to one EventInfo object through sqlite-net
 * attributes, so a connection can create, query and update that table with this type. Only the key
 * and last_update are integers; every other column is text.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB
{
    [Table("event_info")]
    public class EventInfo : IDataAccessObject
    {
        /// <summary>
        /// Primary key: the table cannot hold two rows with the same e_id value.
        /// </summary>
        [PrimaryKey, Column("e_id")]
        public Int32 EId { get; set; }

        [Column("e_title")]
        public String ETitle { get; set; }

        [Column("e_content")]
        public String EContent { get; set; }

        [Column("e_desc")]
        public String EDesc { get; set; }

        /// <summary>
        /// Enable is text rather than a bool, so filters on it compare strings, and the index
        /// serves those lookups.
        /// </summary>
        [Column("enable"), Indexed]
        public String Enable { get; set; }

        [Column("app")]
        public String App { get; set; }

        [Column("platform"), Indexed]
        public String Platform { get; set; }

        [Column("e_info")]
        public String EInfo { get; set; }

        [Column("version_type"), Indexed]
        public String VersionType { get; set; }

        [Column("version_info")]
        public String VersionInfo { get; set; }

        [Column("challenge_function")]
        public String ChallengeFunction { get; set; }

        [Column("condition")]
        public String Condition { get; set; }

        [Column("prize")]
        public String Prize { get; set; }

        [Column("last_update")]
        public Int32 LastUpdate { get; set; }
    }
}
