/*
 * Maps rows of the SQLite table event_schedule to EventSchedule objects through sqlite-net
 * attributes, with indexes on e_id, enable, period_type and reset_type.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB
{
    [Table("event_schedule")]
    public class EventSchedule : IDataAccessObject
    {
        [PrimaryKey, Column("es_id")]
        public Int32 EsId { get; set; }

        /// <summary>
        /// e_id is indexed but not unique, so several schedule rows can carry the same e_id.
        /// </summary>
        [Column("e_id"), Indexed]
        public Int32 EId { get; set; }

        [Column("start_date")]
        public DateTime StartDate { get; set; }

        [Column("end_date")]
        public DateTime EndDate { get; set; }

        [Column("enable"), Indexed]
        public String Enable { get; set; }

        [Indexed, Column("period_type")]
        public String PeriodType { get; set; }

        [Column("period_info")]
        public String PeriodInfo { get; set; }

        [Indexed, Column("reset_type")]
        public String ResetType { get; set; }

        [Column("last_update")]
        public Int32 LastUpdate { get; set; }
    }
}
