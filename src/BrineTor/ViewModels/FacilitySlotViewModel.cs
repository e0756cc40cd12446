/*
 * Backs a single slot in the facility panel, exposing flashing and visibility flags for binding
 * and passing clicks to whatever set OnClickDelegate. Init shows the slot through OnStateChanged.
 */
using System.Windows.Input;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;

namespace BrineTor.ViewModels
{
	public class FacilitySlotViewModel : BaseItemElementViewModel
	{
		public OnItemClickDelegate OnClickDelegate;
		public FacilityPanelViewModel Parent;

		private bool _IsFlashing;
		public bool IsFlashing
		{
			get { return _IsFlashing; }
			set { _IsFlashing = value; RaisePropertyChanged(() => IsFlashing); }
		}

		private bool _IsDisplay;
		public bool IsDisplay
		{
			get { return _IsDisplay; }
			set { _IsDisplay = value; RaisePropertyChanged(() => IsDisplay); }
		}

		private ICommand _FlashCommand;
		public ICommand FlashCommand
		{
			get { return _FlashCommand = _FlashCommand ?? new MvxCommand<bool>(DoFlash); }
		}

		private void DoFlash(bool isFlash)
		{
			IsFlashing = isFlash;
		}

		private bool _ShowFactorySlot;
		public bool ShowFactorySlot
		{
			get { return _ShowFactorySlot; }
			set { _ShowFactorySlot = value; RaisePropertyChanged(() => ShowFactorySlot); }
		}
		public void Init()
		{
			OnStateChanged();
		}

		/// <summary>
		/// Matches a PropertyChanged handler signature but ignores both arguments and always shows
		/// the slot.
		/// </summary>
		private void OnStateChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
		{
			ShowFactorySlot = true;
		}

		protected override void DoClick()
		{
			// OnClickDelegate must be assigned before a click, or this call throws a
			// NullReferenceException.
			OnClickDelegate(this);
		}
	}
}
