/*
 * Backs one slot of the special wine factory view as a bindable item: each property setter stores
 * its value and raises a change notification, and the commands carry input back from the view. A
 * requirement dropped on the slot is passed to OnDropDelegate together with the slot itself. The
 * lock and flash commands copy the bound boolean into IsLock or IsFlash, and a click goes to
 * OnClickDelegate, so the owner must set both delegates after creating the slot.
 */
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;

namespace BrineTor.ViewModels
{
    /// <summary>
    /// Receives both the slot that got the drop and the dropped requirement, so one handler can
    /// serve every slot.
    /// </summary>
    public delegate void OnDropDelegate(SpecialWineFactorySlotViewModel slotViewModel, SpecialWineCraftRequirementViewModel wineRequireViewModel);

    public class SpecialWineFactorySlotViewModel : BaseItemElementViewModel
    {
        public OnDropDelegate OnDropDelegate;
        public OnItemClickDelegate OnClickDelegate;

        private UserItemObject _UserItemObject;
        /// <summary>
        /// Declared with new, so it hides the inherited member of the same name; code reading it
        /// through a base-class reference gets the inherited value, not this field.
        /// </summary>
        public new UserItemObject UserItemObject
        {
            get { return _UserItemObject; }
            set
            {
                _UserItemObject = value;
                RaisePropertyChanged(() => UserItemObject);
            }
        }

        private string _ItemIcon;
        public string ItemIcon
        {
            get { return _ItemIcon; }
            set
            {
                _ItemIcon = value;
                RaisePropertyChanged(() => ItemIcon);
            }
        }

        private bool _ShowTag;
        public bool ShowTag
        {
            get { return _ShowTag; }
            set
            {
                _ShowTag = value;
                RaisePropertyChanged(() => ShowTag);
            }
        }

        /// <summary>
        /// Starts true, so a new slot is shown until something hides it.
        /// </summary>
        private bool _IsVisiable = true;
        public bool IsVisiable
        {
            get { return _IsVisiable; }
            set
            {
                _IsVisiable = value;
                RaisePropertyChanged(() => IsVisiable);
            }
        }

        private bool _IsFlash;
        public bool IsFlash
        {
            get { return _IsFlash; }
            set
            {
                _IsFlash = value;
                RaisePropertyChanged(() => IsFlash);
            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        private bool _IsLock;
        public bool IsLock
        {
            get { return _IsLock; }
            set
            {
                _IsLock = value;
                RaisePropertyChanged(() => IsLock);
            }
        }

        #region Commands

        private ICommand _DropCommand;
        public ICommand DropCommand
        {
            // Created on first read and then cached, so the view always binds to the same command
            // instance; the lock and flash commands follow the same pattern.
            get { return _DropCommand ?? (_DropCommand = new MvxCommand<SpecialWineCraftRequirementViewModel>(DoDrop)); }
        }

        public bool IsTutorial
        {
            // Asks UserDataService on every read and never raises a change notification, so a
            // binding only sees a new value when it reads the property again.
            get { return UserDataService.IsTutorialFinished("DragRum1"); }
        }
        #endregion
        private ICommand _LockCommand;
        public ICommand LockCommand
        {
            get { return _LockCommand ?? (_LockCommand = new MvxCommand<bool>(DoLock)); }
        }
        private void DoLock(bool isLock)
        {
            IsLock = isLock;
        }

        private ICommand _FlashCommand;
        public ICommand FlashCommand
        {
            get { return _FlashCommand ?? (_FlashCommand = new MvxCommand<bool>(DoFlash)); }
        }
        private void DoFlash(bool isFlash)
        {
            IsFlash = isFlash;
        }

        private void DoDrop(SpecialWineCraftRequirementViewModel vm)
        {
            // A drop on a slot with no handler set is ignored.
            if (OnDropDelegate != null)
                OnDropDelegate(this, vm);
        }

        protected override void DoClick()
        {
            OnClickDelegate(this);
        }
    }
}
