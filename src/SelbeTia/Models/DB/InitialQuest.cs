/*
 * Maps rows of the SQLite table initial_quest to InitialQuest objects through sqlite-net
 * attributes. The *_json columns are plain strings, and nothing here parses or checks their
 * contents, so their shape depends entirely on the code that writes and reads them.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB
{
    [Table("initial_quest")]
    public class InitialQuest : IDataAccessObject
    {
        [Column("quest_id"), PrimaryKey]
        public Int32 QuestId { get; set; }

        [Column("belong_app"), Indexed]
        public Int32 BelongApp { get; set; }

        [Column("target_app"), Indexed]
        public Int32 TargetApp { get; set; }

        [Column("target_client_quest_id")]
        public Int32 TargetClientQuestId { get; set; }

        /// <summary>
        /// NextQuestId is a bare integer with no declared foreign key, so the schema does not
        /// ensure that it names an existing quest_id.
        /// </summary>
        [Column("next_quest_id")]
        public Int32 NextQuestId { get; set; }

        [Column("quest_seq")]
        public Int32 QuestSeq { get; set; }

        [Column("button_json")]
        public String ButtonJson { get; set; }

        [Column("opening_slide_json")]
        public String OpeningSlideJson { get; set; }

        [Column("closing_slide_json")]
        public String ClosingSlideJson { get; set; }

        [Column("greeting_slide_json")]
        public String GreetingSlideJson { get; set; }

        [Column("farewell_slide_json")]
        public String FarewellSlideJson { get; set; }

        [Column("reward_json")]
        public String RewardJson { get; set; }

        [Column("success_req_json")]
        public String SuccessReqJson { get; set; }

        [Column("trigger_json")]
        public String TriggerJson { get; set; }

        [Column("last_update")]
        public Int32 LastUpdate { get; set; }

        /// <summary>
        /// CanDownload is text, not a bool, and is indexed so rows can be filtered by its value.
        /// </summary>
        [Column("can_download"), Indexed]
        public String CanDownload { get; set; }
    }
}
