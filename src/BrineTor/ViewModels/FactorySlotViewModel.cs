/*
 * A view model for one factory slot that exposes the slot's data, a flashing flag toggled through
 * FlashCommand, and a ShowFactorySlot flag. Init computes ShowFactorySlot once and then recomputes
 * it whenever the slot's State changes. A locked slot is hidden only when the slot just before it
 * is also locked. Clicks are handed to OnClickDelegate.
 */
using Cirrious.CrossCore.WeakSubscription;

namespace BrineTor.ViewModels
{
    public class FactorySlotViewModel : BaseItemElementViewModel
    {
        /// <summary>
        /// DoClick calls this with this view model, so it must be assigned before any click
        /// arrives.
        /// </summary>
        public OnItemClickDelegate OnClickDelegate;
        public FactoryPanelViewModel Parent;
        private Models.UserFactorySlotObject _UserFactorySlotObject;
        public Models.UserFactorySlotObject UserFactorySlotObject
        {
            get { return _UserFactorySlotObject; }
            set { _UserFactorySlotObject = value; RaisePropertyChanged(() => UserFactorySlotObject); }
        }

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

        private System.Windows.Input.ICommand _FlashCommand;
        public System.Windows.Input.ICommand FlashCommand
        {
            get
            {
                // Created on first access and reused; the bool the view passes becomes IsFlashing
                // through DoFlash.
                _FlashCommand = _FlashCommand ?? new Cirrious.MvvmCross.ViewModels.MvxCommand<bool>(DoFlash);
                return _FlashCommand;
            }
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

        /// <summary>
        /// UserFactorySlotObject must be set before this runs. The subscription is passed to
        /// AddDisposable, so the base class controls how long it lasts.
        /// </summary>
        public void Init()
        {
            OnStateChanged();

            AddDisposable(UserFactorySlotObject.WeakSubscribe(() => UserFactorySlotObject.State, OnStateChanged));
        }

        /// <summary>
        /// The default arguments let Init call this directly as well as through the PropertyChanged
        /// subscription.
        /// </summary>
        private void OnStateChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
        {
            if (UserFactorySlotObject.State == "lock")
            {
                // Example: if slot 3 and slot 2 are both locked, slot 3 is hidden. If slot 2 is
                // unlocked or not found, slot 3 is shown. This runs again only when this slot's
                // own State changes.
                var previousUserFactorySlotObject = UserDataService.GetUserFactorySlotObject(UserFactorySlotObject.UserStructureId, UserFactorySlotObject.Slot - 1);

                if (previousUserFactorySlotObject != null && previousUserFactorySlotObject.State == "lock")
                {
                    ShowFactorySlot = false;
                }
                else
                {
                    ShowFactorySlot = true;
                }
            }
            else
            {
                ShowFactorySlot = true;
            }
        }

        protected override void DoClick()
        {
            this.OnClickDelegate(this);
        }
    }
}
