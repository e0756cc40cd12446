/*
 * Maps rows of the SQLite table event_rank to EventRank objects through sqlite-net attributes,
 * with the counts and scores as integers and the two other fields as text.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB
{
    [Table("event_rank")]
    public class EventRank : IDataAccessObject
    {
        /// <summary>
        /// Keyed on event_id, so the table keeps at most one row per event_id value.
        /// </summary>
        [PrimaryKey, Column("event_id")]
        public Int32 EventId { get; set; }

        [Column("win")]
        public Int32 Win { get; set; }

        [Column("lost")]
        public Int32 Lost { get; set; }

        [Column("rank_score")]
        public Int32 RankScore { get; set; }

        [Column("result_score")]
        public Int32 ResultScore { get; set; }

        [Column("result_pic")]
        public String ResultPic { get; set; }

        [Column("rank_data")]
        public String RankData { get; set; }

        [Column("last_update")]
        public Int32 LastUpdate { get; set; }
    }
}
