/*
 * Holds one structure boost's ratings and multipliers for data binding. Properties with a private
 * backing member raise PropertyChanged through the MvvmCross base only when the new value differs,
 * so assigning an equal value is silent. Plain auto properties such as BoostType or MaxBoostRating
 * never notify, so bindings to them do not refresh after a change.
 */
using UnityEngine;

using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
	public class UserStructureBoostObject : MvxNotifyPropertyChanged
	{
		#region User Structure Boost Data
		
		private int _TotalRating;
		public int TotalRating
		{
			get { return _TotalRating;}
			set
			{
				// Skipping equal values keeps bound views from refreshing on no-op assignments;
				// every notifying setter in this class follows the same pattern.
				if(_TotalRating == value)
					return;
				_TotalRating = value;
				RaisePropertyChanged(() => TotalRating);
			}
		}
		
		public string BoostType { get; set;}
		
		public int StartBoostRating { get; set; }
		
		public int MaxBoostRating { get; set; }
		
		private float _BoostMultiplier;
		public float BoostMultiplier
		{
			get { return _BoostMultiplier;}
			set
			{
				// Exact float comparison: a value that differs only by rounding still counts as a
				// change and notifies.
				if(_BoostMultiplier == value)
					return;
				_BoostMultiplier = value;
				RaisePropertyChanged(() => BoostMultiplier);
			}
		}
		
		/// <summary>
		/// The backing field's name differs from its property's name, NextBoostMultipler.
		/// </summary>
		private float _NextMultipler;
		public float NextBoostMultipler
		{
			get { return _NextMultipler;}
			set
			{
				if(_NextMultipler == value)
					return;
				_NextMultipler = value;
				RaisePropertyChanged(() => NextBoostMultipler);
			}
		}
		
		private bool _IsMaxBoostRating;
		public bool IsMaxBoostRating
		{
			get { return _IsMaxBoostRating;}
			set
			{
				if(_IsMaxBoostRating == value)
					return;
				_IsMaxBoostRating = value;
				RaisePropertyChanged(() => IsMaxBoostRating);
			}
		}

		private string _BoostTypeInfoText;
		public string BoostTypeInfoText
		{
			get { return _BoostTypeInfoText;}
			set
			{
				if(_BoostTypeInfoText == value)
					return;

				_BoostTypeInfoText = value;
				RaisePropertyChanged(() => BoostTypeInfoText);
			}
		}

		public int UserStructureBoostId { get; set; }
		
		public int StructureId { get; set; }
		
		/// <summary>
		/// A private auto property serves as the backing store here instead of a field; it behaves
		/// the same way.
		/// </summary>
		private int _BoostRating { get; set; }
		
		public int BoostRating
		{
			get { return _BoostRating;}
			set
			{
				if(_BoostRating == value)
					return;

				_BoostRating = value;
				RaisePropertyChanged(() => BoostRating);
			}
		}
		
		private int _NextBoostRating { get; set; }
		
		public int NextBoostRating
		{
			get { return _NextBoostRating;}
			set
			{
				if(_NextBoostRating == value)
					return;

				_NextBoostRating = value;
				RaisePropertyChanged(() => NextBoostRating);
			}
		}
		#endregion
	}
}
