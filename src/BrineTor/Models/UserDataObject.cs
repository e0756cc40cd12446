/*
 * Keeps the player's progress, currencies, worker counts and session values as a bindable model.
 * Each notifying setter returns early when the new value equals the stored one, so listeners see
 * an event only on a real change. Several values, such as the action and purchase sequences, are
 * plain auto-properties that never notify. XpLock is a public object this class never locks.
 */
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
	public class UserDataObject : MvxNotifyPropertyChanged
	{
		/// <summary>
		/// The backing fields for this and the next four properties are declared near the end of
		/// the class, not beside each property.
		/// </summary>
		public int UserLevel { 
			get {
				return _UserLevel;
			}
			set {
				if (_UserLevel == value) {
					return;
				}
				_UserLevel = value;
				RaisePropertyChanged(() => UserLevel);
			}
		}

		public int UserXp {
			get {
				return _UserXp;
			}
			set {
				if (_UserXp == value) {
					return;
				}
				_UserXp = value;
				RaisePropertyChanged(() => UserXp);
			}
		}

		public int LevelUpXp
		{
			get {
				return _LevelUpXp;
			}
			set {
				if (_LevelUpXp == value) {
					return;
				}
				_LevelUpXp = value;
				RaisePropertyChanged (() => LevelUpXp);
			
			}
		}

		public int UserCoin
		{ 
			get { return _UserCoin; }
			set 
			{ 
				if (_UserCoin == value) {
					return;
				}
				_UserCoin = value;
				RaisePropertyChanged (() => UserCoin);
			}
		}

		public int UserGem
		{ 
			get { return _UserGem; }
			set 
			{ 
				if (_UserGem == value) {
					return;
				}
				_UserGem = value;
				RaisePropertyChanged (() => UserGem);
			}
		}

		private int _DropSequenceCount; 
		public int DropSequenceCount 
		{ 
			get {
				return _DropSequenceCount;
			}
			set {
				if (_DropSequenceCount == value) {
					return;
				}
				_DropSequenceCount = value;
				RaisePropertyChanged(() => DropSequenceCount);
			}
		}

		private float _GameTime;
		public float GameTime { 
			get {
				return _GameTime;
			}
			set {
				// Exact float equality: a value that differs only by rounding still counts as a
				// change and raises the event.
				if (_GameTime == value) {
					return;
				}
				_GameTime = value;
				RaisePropertyChanged(() => GameTime);
			}
		}

		/// <summary>
		/// Plain auto-properties like this one change without any notification, so bound views do
		/// not refresh when they are set.
		/// </summary>
		public string LaunchVersion { get; set; }

		private int _AvailableWorkerCount;
		public int AvailableWorkerCount
		{ 
			get { return _AvailableWorkerCount; }
			set 
			{ 
				if (_AvailableWorkerCount == value) {
					return;
				}
				_AvailableWorkerCount = value;
				RaisePropertyChanged (() => AvailableWorkerCount);
			}
		}

		private int _TotalWorkerCount;
		public int TotalWorkerCount
		{ 
			get { return _TotalWorkerCount; }
			set 
			{ 
				if (_TotalWorkerCount == value) {
					return;
				}
				_TotalWorkerCount = value;
				RaisePropertyChanged (() => TotalWorkerCount);
			}
		}

		private bool _HasPreBuildStructure;
		public bool HasPreBuildStructure
		{ 
			get { return _HasPreBuildStructure; }
			set 
			{ 
				if (_HasPreBuildStructure == value) {
					return;
				}
				_HasPreBuildStructure = value;
				RaisePropertyChanged (() => HasPreBuildStructure);
			}
		}

		private int _AvailableActionWorkerCount;
		public int AvailableActionWorkerCount
		{ 
			get { return _AvailableActionWorkerCount; }
			set 
			{ 
				if (_AvailableActionWorkerCount == value) {
					return;
				}
				_AvailableActionWorkerCount = value;
				RaisePropertyChanged (() => AvailableActionWorkerCount);
			}
		}

		public int CoinActionSequence { get; set; }
		public int GemActionSequence { get; set; }

		public int CoinPurchaseSequence { get; set; }
		public int GemPurchaseSequence { get; set; }

		public string ABTestGroup { get; set; }

		private int _UserLevel;
		private int _UserXp;
		private int _LevelUpXp;
		private int _UserCoin;
		private int _UserGem;

		/// <summary>
		/// Nothing in this class takes this lock, so how it is used is entirely up to callers.
		/// </summary>
		public object XpLock = new object();
	}
}
