/*
 * A panel for a guest character's item request that shows the requested item and keeps the owned
 * quantity up to date. Init loads the requested item, fills in the current quantity, and
 * subscribes to later quantity changes. Serving succeeds only if enough of the item can be spent.
 * It then closes the panel, advances the "Serve1" tutorial if that tutorial is running, completes
 * the request, and publishes a ServeCharacterMessage. If there is not enough of the item, the
 * failure goes to the HUD with a retry callback. Rejecting closes the panel and rejects the
 * request.
 */
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;

namespace BrineTor.ViewModels
{
    public class GuestItemOrderPanelViewModel : BaseUserDataPanelViewModel
    {
        /// <summary>
        /// Both fields are filled by Init from the character's DesireItemId.
        /// </summary>
        public string RequirementStructureIcon;
        public UserItemObject UserItemObject;

        public GuestItemOrderPanelViewModel()
        {
            // Gives bindings a non-null character before Init runs.
            UserCharacterObject = new UserCharacterObject();
        }

        private UserCharacterObject _UserCharacterObject;
        public UserCharacterObject UserCharacterObject
        {
            get { return _UserCharacterObject; }
            set { _UserCharacterObject = value; RaisePropertyChanged(() => UserCharacterObject); }
        }

        private int _UserItemQuantity;
        public int UserItemQuantity
        {
            get { return _UserItemQuantity; }
            set { _UserItemQuantity = value; RaisePropertyChanged(() => UserItemQuantity); }
        }

        public void Init(UserCharacterObject userCharacterObject)
        {
            base.Init();

            // This drops subscriptions left by an earlier Init before UserItemObject is replaced.
            // Otherwise an old item could still update UserItemQuantity.
            ClearDisposables();

            UserCharacterObject = userCharacterObject;
            UserItemObject = UserDataService.GetUserItemObject(userCharacterObject.DesireItemId);
            RequirementStructureIcon = UserItemObject.StructureIconName;
            // This sets the quantity before subscribing, so the panel shows the right number even
            // if Quantity never changes.
            OnItemQuantityChanged();

            RegisterDisposables();
        }

        public override void RegisterDisposables()
        {
            base.RegisterDisposables();

            // This subscribes to whichever UserItemObject Init last loaded, so Init must assign it
            // first.
            AddDisposable(UserItemObject.WeakSubscribe(() => UserItemObject.Quantity, OnItemQuantityChanged));
        }

        private void OnItemQuantityChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
        {
            UserItemQuantity = UserItemObject.Quantity;
        }

        private ICommand _ServeCommand;
        public ICommand ServeCommand
        {
            get
            {
                _ServeCommand = _ServeCommand ?? new MvxCommand(DoServe);
                return _ServeCommand;
            }
        }
        private void DoServe()
        {
            var actionFailReason = ServeAction();
            if (actionFailReason != ActionFailReason.None)
            {
                // The requirement passed to the HUD uses the requested item id and the quantity
                // the guest wants.
                var itemRequirement = UserDataService.CreateItemRequirementObject(UserCharacterObject.DesireItemId, UserCharacterObject.DesireItemQuantity);
                // The HUD's callback runs ServeAction again. It ignores the isAllItemBought flag
                // and the result of that second try.
                this.HUDViewModel.ActionFailReasonHandle(actionFailReason, (isAllItemBought) => { ServeAction(); }, UserDataService.GetStatisticName("guest", "server_guest"), new[] { itemRequirement });
            }
        }

        private ActionFailReason ServeAction()
        {
            var actionFailReason = ActionFailReason.None;

            if (UserDataService.CanSpendItem(UserCharacterObject.DesireItemId, UserCharacterObject.DesireItemQuantity))
            {
                // The panel closes before the request is completed and the message is published.
                DoClose();

                if (UserDataService.IsTutorialStarted("Serve1"))
                {
                    UserDataService.TutorialTransition("Serve1");
                }

                UserDataService.CompleteGuestItemDesire(UserCharacterObject);

                var message = new ServeCharacterMessage(this);
                message.UserCharacterId = UserCharacterObject.UserCharacterId;
                // The icon is looked up again by item id rather than taken from UserItemObject.
                message.IconName = UserDataService.GetUserItemObject(UserCharacterObject.DesireItemId).IconName;
                Publish(message);
            }
            else
            {
                // This is the only failure reason this method can return.
                actionFailReason = ActionFailReason.NotEnoughItem;
            }

            return actionFailReason;
        }

        private ICommand _RejectCommand;
        public ICommand RejectCommand
        {
            get
            {
                _RejectCommand = _RejectCommand ?? new MvxCommand(DoReject);
                return _RejectCommand;
            }
        }
        private void DoReject()
        {
            // The panel closes before the request is rejected, the same order used when serving.
            DoClose();
            UserDataService.RejectGuestItemDesire(UserCharacterObject);
        }
    }
}
