/*
 * Maps one row of player_state_record through sqlite-net attributes and adds FinishedQuest, a list
 * parsed lazily from the JSON in ExtraParameter. ResetFinishedQuestList drops that cached list so
 * the next read parses it again.
 */
using System.Collections;
using System.Collections.Generic;


using EvdaFen.Data;
using SQLite;

namespace SelbeTia.Models.DB{
	[Table ("player_state_record")]
	public class PlayerStateRecord: IDataAccessObject {
		public PlayerStateRecord () {
		}
		
		[PrimaryKey, Column("psr_id")]
		public int PsrId {
			get; set;
		}
		
		[Column("device_id"), Indexed]
		public int DeviceId {
			get; set;
		}

		[Column("selbetia_user_id"), Indexed]
		public int SelbeTiaUserId {
			get; set;
		}
		
		[Column("belong_app")]
		public int BelongApp {
			get; set;
		}
		
		[Column("level")]
		public int Level {
			get; set;
		}
		
		[Column("tutorial_finish"), Indexed]
		public string TutorialFinish {
			get; set;
		}
		
		[Column("extra_parameter")]
		public string ExtraParameter {
			get; set;
		}
		
		[Column("last_update")]
		public int LastUpdate {
			get; set;
		}

		//only effect in runtime memory
		private List<int> _finishedQuest;
		/// <summary>
		/// Never returns null. The list stays empty when ExtraParameter is empty, when GetJsonData
		/// returns null, or when the key target_quest is absent.
		/// </summary>
		public List<int> FinishedQuest{
			get {
				if(_finishedQuest == null){
					_finishedQuest = new List<int>();
					if(!string.IsNullOrEmpty(this.ExtraParameter)){
						Hashtable json = GlobalData.GetJsonData(this.ExtraParameter);
						if(json != null && json.ContainsKey("target_quest")){
							ArrayList arr = json["target_quest"] as ArrayList;
							// Each element goes through ToString and then int.Parse, so
							// {"target_quest":["3",7]} yields [3, 7].
							for(int i = 0; i < arr.Count; i++){
								string s = arr[i].ToString();
								_finishedQuest.Add(int.Parse(s));
							}
						}
					}
				}
				return _finishedQuest;
			}
		}

		public void ResetFinishedQuestList(){
			// Call this after changing ExtraParameter, or FinishedQuest keeps returning the old
			// list.
			_finishedQuest = null;
		}
	}
}
