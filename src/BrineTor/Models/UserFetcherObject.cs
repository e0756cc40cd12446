/*
 * Models one fetcher as a bindable object with its linked structure, state string, action timing,
 * rush gem cost and rewards. Notifying setters raise an event only when the value actually
 * changes, while RewardCoin and RewardXp are plain auto-properties.
 */
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
	public class UserFetcherObject : MvxNotifyPropertyChanged
	{
		private int _UserFetcherId;
		public int UserFetcherId 
		{ 
			get { return _UserFetcherId; }
			set { 
				if (_UserFetcherId == value) {
					return;
				}
				_UserFetcherId = value; 
				RaisePropertyChanged(() => UserFetcherId); 
			}
		}
		
		private int _StructureId;
		public int StructureId 
		{ 
			get { return _StructureId; }
			set { 
				if (_StructureId == value) {
					return;
				}
				_StructureId = value; 
				RaisePropertyChanged(() => StructureId); 
			}
		}
		
		private string _State;
		public string State 
		{ 
			get { return _State; }
			set { 
				if (_State == value) {
					return;
				}
				_State = value; 
				RaisePropertyChanged(() => State); 
			}
		}

		private int _RemainActionTime;
		/// <summary>
		/// RemainActionTime and TotalActionTime are stored separately, with no check that the
		/// remaining time stays within the total or above zero.
		/// </summary>
		public int RemainActionTime 
		{ 
			get { return _RemainActionTime; }
			set { 
				if (_RemainActionTime == value) {
					return;
				}
				_RemainActionTime = value; 
				RaisePropertyChanged(() => RemainActionTime); 
			}
		}
		
		private int _TotalActionTime;
		public int TotalActionTime
		{ 
			get { return _TotalActionTime; }
			set { 
				if (_TotalActionTime == value) {
					return;
				}
				_TotalActionTime = value; 
				RaisePropertyChanged(() => TotalActionTime); 
			}
		}		

		private int _RushGem;
		public int RushGem
		{
			get { return _RushGem; }
			set { 
				if (_RushGem == value) {
					return;
				}
				_RushGem = value; 
				RaisePropertyChanged(() => RushGem); 
			}
		}		
		
		public int RewardCoin {get;set;}
		public int RewardXp {get;set;}

		/// <summary>
		/// Public lock object that nothing in this class takes.
		/// </summary>
		public object ActionLock = new object();
	}
}
