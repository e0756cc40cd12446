/*
 * Holds one character's state as a bindable model: identity and asset fields, a ground-plane
 * position, and its current action and desire targets. The notifying setters raise a
 * property-changed event through the MvvmCross base on every assignment, even when the new value
 * equals the old one. Plain auto-properties raise nothing. The icon-name getters derive their
 * results from the matching path properties each time they are read. UpdateLock is a public object
 * that the class itself never locks.
 */
using UnityEngine;
using System.Linq;

using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
	public class UserCharacterObject : MvxNotifyPropertyChanged
	{
		public int UserCharacterId { get; set; }
		public int CharacterId { get; set; }
		public string CharacterName { get; set; }
		public string CharacterType { get; set; }
		public string IconName { get; set; }
		public string BundleName { get; set; }
		public string PrefabPath { get; set; }
		public string Gender { get; set; }

		public float PositionX { get; set; }
		public float PositionZ { get; set; }
		public float Rotation { get; set; }
		/// <summary>
		/// Built fresh on each read from PositionX and PositionZ, with Y fixed at 0; Vector3 is a
		/// struct, so changing the returned value does not move the character.
		/// </summary>
		public Vector3 Position 
		{ 
			get { return new Vector3(PositionX, 0, PositionZ); }
		}

		private string _ActionType;
		public string ActionType 
		{ 
			get { return _ActionType; }
			// Unlike the setters in the other models, this has no equality check, so assigning the
			// same string again still notifies listeners; the other notifying setters in this
			// class behave the same way.
			set { _ActionType = value; RaisePropertyChanged(() => ActionType); } 
		}

		public bool LongTermAction { get; set; }

		/// <summary>
		/// Public lock object; nothing in this class locks on it, so any mutual exclusion depends
		/// on code holding the instance.
		/// </summary>
		public object UpdateLock = new object();

		private int _ActionUserStructureId;
		public int ActionUserStructureId 
		{ 
			get
			{ return _ActionUserStructureId; }
			set
			{ _ActionUserStructureId = value; RaisePropertyChanged(() => ActionUserStructureId); }
		}

		private int _DesireFacilityId;
		public int DesireFacilityId 
		{ 
			get { return _DesireFacilityId; }
			set { _DesireFacilityId = value; RaisePropertyChanged(() => DesireFacilityId); } 
		}

		private string _FacilityIconPath;
		public string FacilityIconPath 
		{ 
			get { return _FacilityIconPath; }
			set { _FacilityIconPath = value; RaisePropertyChanged(() => FacilityIconPath); }
		}
		/// <summary>
		/// Takes the text after the last '/' and then the text before the first '.', so
		/// "ui/icons/bath.png" gives "bath" and "a.b.png" gives "a". A null FacilityIconPath throws
		/// here, and no change event is raised for this property when the path changes.
		/// </summary>
		public string FacilityIconName 
		{ 
			get 
			{ 
				string name = FacilityIconPath.Split('/').Last();
				return name.Split('.').First();
			} 
		}

		private string _DesireFacilityState;
		public string DesireFacilityState
		{ 
			get { return _DesireFacilityState; }
			set { _DesireFacilityState = value; RaisePropertyChanged(() => DesireFacilityState); } 
		}

		private int _DesireServingSpotId;
		public int DesireServingSpotId 
		{ 
			get { return _DesireServingSpotId; }
			set { _DesireServingSpotId = value; RaisePropertyChanged(() => DesireServingSpotId); } 
		}

		private string _ServingSpotIconPath;
		public string ServingSpotIconPath
		{ 
			get { return _ServingSpotIconPath; }
			set { _ServingSpotIconPath = value; RaisePropertyChanged(() => ServingSpotIconPath); }
		}
		/// <summary>
		/// Same derivation as FacilityIconName, applied to ServingSpotIconPath, with the same null
		/// and no-notification behavior.
		/// </summary>
		public string ServingSpotIconName 
		{ 
			get 
			{ 
				string name = ServingSpotIconPath.Split('/').Last();
				return name.Split('.').First();
			} 
		}

		private string _DesireServingSpotState;
		public string DesireServingSpotState
		{ 
			get { return _DesireServingSpotState; }
			set { _DesireServingSpotState = value; RaisePropertyChanged(() => DesireServingSpotState); } 
		}

		public int DesireItemId { get; set; }
		private string _DesireItemIcon;
		public string DesireItemIcon
		{ 
			get { return _DesireItemIcon; }
			set { _DesireItemIcon = value; RaisePropertyChanged(() => DesireItemIcon); }
		}
		public int DesireItemQuantity { get; set; }
		public int ItemOrderCoin { get; set; }
		public int ItemOrderXp { get; set; }
		
		private bool _HasDesireItem;
		public bool HasDesireItem
		{
			get { return _HasDesireItem; }
			set { _HasDesireItem = value; RaisePropertyChanged(() => HasDesireItem); }
		}

		private int _RemainStructureTime;
		public int RemainStructureTime
		{ 
			get { return _RemainStructureTime; }
			set { _RemainStructureTime = value; RaisePropertyChanged(() => RemainStructureTime); } 
		}
		public int RemainStayingTime { get; set; }
		public int RemainRefreshTime { get; set; }

		private bool _ForceLeaveStructure;
		public bool ForceLeaveStructure 	
		{ 
			get { return _ForceLeaveStructure; }
			set { _ForceLeaveStructure = value; RaisePropertyChanged(() => ForceLeaveStructure); } 
		}

		public int EarnItemId { get; set; }
	}
}
