/*
 * Maps one row of selbetia_notification_friend, a stored message title, body and app string,
 * through sqlite-net attributes.
 */
using UnityEngine;
using SQLite;

namespace SelbeTia.Models.DB{
	[Table ("selbetia_notification_friend")]
	public class SelbetiaNotificationFriend{
		public SelbetiaNotificationFriend(){}
		
		/// <summary>
		/// SQLite assigns this id on insert.
		/// </summary>
		[Column("selbetia_notification_id"), AutoIncrement, PrimaryKey]
		public int SelbetiaNotificationId{
			get; set;
		}
		
		[Column("message_title")]
		public string MessageTitle{
			get; set;	
		}
		
		[Column("message_content")]
		public string MessageContent{
			get; set;	
		}

		[Column("app")]
		public string App{
			get; set;	
		}
		
	}
}
