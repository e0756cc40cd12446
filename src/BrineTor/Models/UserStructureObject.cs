/*
 * Holds one placed structure's live state and its static definition for data binding, with
 * equality decided by UserStructureId alone. State values such as rating, position, action timing
 * and worker or guest flags raise change notifications through the MvvmCross base only on real
 * changes. Definition values are plain auto properties that never notify. Derived read-only
 * properties are recomputed on each read: they turn StructureType strings into permission flags
 * and IconPath into an icon name.
 */
using UnityEngine;
using System.Linq;

using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
	public class UserStructureObject : MvxNotifyPropertyChanged
	{
		/// <summary>
		/// This class never locks this object itself; it is public only so that callers can lock on
		/// it.
		/// </summary>
		public object ActionLock = new object();

		#region User Structure Data

		private int _LockedUserStructureId;
		public int LockedUserStructureId
		{
			get { return _LockedUserStructureId;}
			set
			{
				// Returning early on an equal value avoids raising PropertyChanged for no-op
				// assignments; the notifying setters below all repeat this check.
				if(_LockedUserStructureId == value)
					return;
				_LockedUserStructureId = value;
				RaisePropertyChanged(() => LockedUserStructureId);
			}
		}

		public int TileGroupId { get; set; }

		private int _UserStructureId;
		public int UserStructureId
		{
			get { return _UserStructureId;}
			set
			{
				if(_UserStructureId == value)
					return;
				_UserStructureId = value;
				RaisePropertyChanged(() => UserStructureId);
			}
		}

		private int _Rating;
		public int Rating
		{
			get { return _Rating;}
			set
			{
				if(_Rating == value)
					return;
				_Rating = value;
				RaisePropertyChanged(() => Rating);
			}
		}

		private bool _IsMaxRating;
		public bool IsMaxRating
		{
			get { return _IsMaxRating;}
			set
			{
				if(_IsMaxRating == value)
					return;
				_IsMaxRating = value;
				RaisePropertyChanged(() => IsMaxRating);
			}
		}

		/// <summary>
		/// Built fresh on each read from PositionX and PositionZ, with Y fixed at 0; for example,
		/// PositionX 3 and PositionZ 5 give (3, 0, 5). It raises no notification of its own, so
		/// bindings must watch PositionX or PositionZ.
		/// </summary>
		public Vector3 Position
		{
			get
			{
				return new Vector3(PositionX, 0, PositionZ);
			}
		}

		private float _PositionX;
		public float PositionX
		{
			get { return _PositionX;}
			set
			{
				// Exact float comparison, so even tiny rounding differences count as changes and
				// notify.
				if(_PositionX == value)
					return;
				_PositionX = value;
				RaisePropertyChanged(() => PositionX);
			}
		}

		private float _PositionZ;
		public float PositionZ
		{
			get { return _PositionZ;}
			set
			{
				if(_PositionZ == value)
					return;
				_PositionZ = value;
				RaisePropertyChanged(() => PositionZ);
			}
		}

		private int _Rotation;
		public int Rotation
		{
			get { return _Rotation;}
			set
			{
				if(_Rotation == value)
					return;
				_Rotation = value;
				RaisePropertyChanged(() => Rotation);
			}
		}
		
		private string _ActionType;
		public string ActionType
		{
			get { return _ActionType;}
			set
			{
				if(_ActionType == value)
					return;
				_ActionType = value;
				RaisePropertyChanged(() => ActionType);
			}
		}

		private int _RemainActionTime;
		public int RemainActionTime
		{
			get { return _RemainActionTime;}
			set
			{
				if(_RemainActionTime == value)
					return;
				_RemainActionTime = value;
				RaisePropertyChanged(() => RemainActionTime);
			}
		}

		private bool _ResumeGameRefreshTime;
		public bool ResumeGameRefreshTime
		{
			get { return _ResumeGameRefreshTime;}
			set
			{
				if(_ResumeGameRefreshTime == value)
					return;
				_ResumeGameRefreshTime = value;
				RaisePropertyChanged(() => ResumeGameRefreshTime);
			}
		}

		private int _TotalActionTime;
		public int TotalActionTime
		{
			get { return _TotalActionTime;}
			set
			{
				if(_TotalActionTime == value)
					return;
				_TotalActionTime = value;
				RaisePropertyChanged(() => TotalActionTime);
			}
		}

		private int _DiscoverCharacterId;
		public int DiscoverCharacterId
		{
			get { return _DiscoverCharacterId;}
			set
			{
				if(_DiscoverCharacterId == value)
					return;
				_DiscoverCharacterId = value;
				RaisePropertyChanged(() => DiscoverCharacterId);
			}
		}

		private int _RushGem;
		public int RushGem
		{
			get { return _RushGem;}
			set
			{
				if(_RushGem == value)
					return;
				_RushGem = value;
				RaisePropertyChanged(() => RushGem);
			}
		}

		// structure worker
		private int _WorkerUserCharacterId;
		public int WorkerUserCharacterId
		{
			get { return _WorkerUserCharacterId;}
			set
			{
				if(_WorkerUserCharacterId == value)
					return;
				_WorkerUserCharacterId = value;
				RaisePropertyChanged(() => WorkerUserCharacterId);
			}
		}

		private bool _IsWaitingWorker;
		public bool IsWaitingWorker
		{
			get { return _IsWaitingWorker;}
			set
			{
				if(_IsWaitingWorker == value)
					return;
				_IsWaitingWorker = value;
				RaisePropertyChanged(() => IsWaitingWorker);
			}
		}

		private bool _IsCrafting;
		public bool IsCrafting
		{
			get { return _IsCrafting;}
			set
			{
				if(_IsCrafting == value)
					return;
				_IsCrafting = value;
				RaisePropertyChanged(() => IsCrafting);
			}
		}
		

		// resort structure
		private bool _HasGuestInside;
		public bool HasGuestInside
		{
			get { return _HasGuestInside;}
			set
			{
				if(_HasGuestInside == value)
					return;
				_HasGuestInside = value;
				RaisePropertyChanged(() => HasGuestInside);
			}
		}

		// fetcher
		private int _TargetCount;
		/// <summary>
		/// Unlike the other backing-field properties, this setter stores every value and never
		/// raises PropertyChanged.
		/// </summary>
		public int TargetCount
		{
			get { return _TargetCount;}
			set { 
				_TargetCount = value;
			}
		}

		public int StructureId { get; set; }
		public string StructureName { get; set; }
		public string StructureType { get; set; }
		public string Description { get; set; }
		public bool IsAnimalType { get; set;}
		public int SizeX { get; set; }
		public int SizeZ { get; set; }
		public bool CanMove { get; set; }
		public bool NeedWorker { get; set;}
		public int EarnCoin { get; set; }
		public int EarnGem { get; set; }

		public int SearchPeriod { get; set; }
		public int CooldownPeriod { get; set; }
		/// <summary>
		/// Holds Guid.Empty until it is assigned.
		/// </summary>
		public System.Guid NotificationId { get; set; }
		public int SearchXp { get; set; }
		public int RemovePeriod { get; set; }
		public int RemoveXp { get; set; }
		public int ServePeriod { get; set; }

		// resort
		public int BonusGuestStayPeriod { get; set; }

		// factory
		public int SpotCount { get; set; }

		// order board
		public int StorageCount { get; set;}

		// template capacity
		public int ResortCapacity { get; set; }

		public string IconPath { get; set; }
		/// <summary>
		/// Takes the text after the last '/' and then the text before the first '.'; for example,
		/// "ui/icons/farm.house.png" gives "farm". A path with no '/' is used whole, and a null
		/// IconPath throws NullReferenceException.
		/// </summary>
		public string IconName
		{
			get
			{
				string iconFile = IconPath.Split('/').Last();
				return iconFile.Split('.').First();
			}
		}
		public string BundleName { get; set; }
		public string PrefabPath { get; set; }

		public int RepairLevel { get; set; }

		public FacilityEventObject FacilityEventObject { get; set;}

		public bool IsEventFinish
		{
			// True only when ActionType is exactly "idle", compared case-sensitively, and a
			// FacilityEventObject is attached.
			get { return (ActionType == "idle") && FacilityEventObject != null;}
		}

		public bool AllowEdit
		{
			// Works as a deny-list: any StructureType not named here, including null or an unknown
			// type, allows editing.
			get { return (StructureType != "house") && (StructureType != "fetcher") && (StructureType != "obstacle")
					&& (StructureType != "treasure_box") && (StructureType != "vehicle_stop") && (StructureType != "special_wine_table") && (StructureType != "order_board")
						&& (StructureType != "adventure"); }
		}

		public bool AllowRepair
		{
			// This and the Allow properties below work as allow-lists, so a null or unrecognised
			// StructureType yields false for each of them.
			get { return (StructureType == "house") || (StructureType == "storage") || (StructureType == "special_wine_storage")
					 || (StructureType == "special_wine_factory") || (StructureType == "special_wine_table") || (StructureType == "fetcher") || (StructureType == "order_board")
						|| (StructureType == "vehicle_stop") || (StructureType == "adventure"); }
		}

		public bool AllowUpgrade
		{
			get { return (StructureType == "house") || (StructureType == "storage") || (StructureType == "special_wine_storage") || (StructureType == "vehicle_stop"); }
		}
		
		public bool AllowBoost
		{
			get { return (StructureType == "factory") || (StructureType == "special_wine_factory") || (StructureType == "fetcher") || (StructureType == "adventure");}
		}

		public bool AllowSearch
		{
			get { return StructureType == "resource"; }
		}

		public bool AllowCollect
		{
			get { return StructureType == "facility"; }
		}

		public bool AllowRemove
		{
			get { return StructureType == "obstacle" || StructureType == "treasure_box";}
		}
		#endregion

		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;
			
			// An argument of any other type becomes null through 'as' and therefore compares
			// unequal.
			return Equals(obj as UserStructureObject);
		}

		public bool Equals(UserStructureObject other)
		{
			if(other == null)
				return false;
			
			// Identity is the id alone, so two objects with different ratings or positions but the
			// same UserStructureId are equal.
			return UserStructureId == other.UserStructureId;
		}

		public override int GetHashCode()
		{
			// The hash follows Equals by using only UserStructureId. That id has a public setter,
			// so it must not change while the object is a dictionary key or a hash set member.
			return UserStructureId.GetHashCode();
		}
	}
}
