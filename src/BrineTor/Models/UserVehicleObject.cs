/*
 * Holds one vehicle's definition and cooldown state for data binding. RemainCooldownTime notifies
 * on every assignment, even of an unchanged value; the other properties never notify. UpdateLock
 * is exposed for callers but never locked here.
 */
using System.Linq;

using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
	public class UserVehicleObject : MvxNotifyPropertyChanged
	{
		public object UpdateLock = new object();

		#region User Vehicle Data
		
		public bool Unlocked { get; set; }
		
		private int _RemainCooldownTime;
		public int RemainCooldownTime
		{
			get { return _RemainCooldownTime;}
			set
			{
				_RemainCooldownTime = value;
				RaisePropertyChanged(() => RemainCooldownTime);
			}
		}

		public int VehicleId { get; set; }
		public string VehicleType { get; set; }
		public int RequireStructureId { get; set; }
		public int SpawnPeriod { get; set; }

		public string IconPath { get; set; }
		public string IconName
		{
			get
			{
				// Takes the file name after the last '/' and then the part before its first '.'; a
				// null IconPath throws.
				string iconFile = IconPath.Split('/').Last();
				return iconFile.Split('.').First();
			}
		}
		public string BundleName { get; set; }
		public string PrefabPath { get; set; }

		#endregion
	}
}
