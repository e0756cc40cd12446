/*
 * Maps one row of the selbetia_user table through sqlite-net attributes and derives a profile
 * picture path from the row's id.
 */
using UnityEngine;
using System.Timers;

using SQLite;

namespace SelbeTia.Models.DB{
	[Table ("selbetia_user")]
	public class SelbeTiaUser {
		public SelbeTiaUser() {
		}
		
		/// <summary>
		/// SQLite assigns this id on insert, so a new unsaved object holds 0.
		/// </summary>
		[AutoIncrement, Column("selbetia_user_id"), PrimaryKey]
		public int SelbeTiaUserId {
			get; set;
		}
		
		[Column("facebook_user_id"), Indexed]
		public string FacebookUserId {
			get; set;
		}
		
		[Column("device_unique_id")]
		public string DeviceUniqueId {
			get; set;
		}
		
		[Column("auto_generate_name")]
		public string AutoGenerateName {
			get; set;
		}
		
		[Column("is_registered"), Indexed]
		public string IsRegistered {
			get; set;
		}
		
		[Column("username")]
		public string Username {
			get; set;
		}
		
		[Column("username_changed"), Indexed]
		public string UsernameChanged {
			get; set;
		}
		
		[Column("password")]
		public string Password {
			get; set;
		}
		
		[Column("email")]
		public string Email {
			get; set;
		}
		
		[Column("status")]
		public string Status {
			get; set;
		}
		
		/// <summary>
		/// This property has no Column attribute. A user id of 42 gives "42/pro_pic.jpg", and an
		/// unsaved user gives "0/pro_pic.jpg".
		/// </summary>
		public string ProfilePic {
			get {
				return string.Format("{0}/pro_pic.jpg", SelbeTiaUserId);
			} 
		}
		
		[Column("email_confirmation"), Indexed]
		public string EmailConfirmation {
			get; set;
		}
	}
}
