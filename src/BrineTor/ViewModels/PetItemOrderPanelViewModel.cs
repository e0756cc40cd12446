/*
 * Backs a panel where the player serves a character the item it wants. Init takes the character,
 * looks up its desired item and keeps that item's structure icon name. ServeCommand runs
 * ServeAction, which closes the panel and publishes a ServeCharacterMessage when UserDataService
 * says the desired quantity can be spent. Otherwise DoServe passes the NotEnoughItem reason and a
 * requirement for that item and quantity to HUDViewModel, whose callback tries ServeAction again.
 */
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
namespace BrineTor.ViewModels
{   
    public class PetItemOrderPanelViewModel : BaseUserDataPanelViewModel
    {   
        public string RequirementStructureIcon;
        /// <summary>
        /// Null until Init fills it from the character's DesireItemId.
        /// </summary>
        public UserItemObject UserItemObject;
        private UserCharacterObject _UserCharacterObject;
        public UserCharacterObject UserCharacterObject
        {
            get { return _UserCharacterObject; }
            set 
            {
                _UserCharacterObject = value;
                RaisePropertyChanged(() => UserCharacterObject);
            }
        }
        public PetItemOrderPanelViewModel ()
        {
            // Gives the property a non-null character before Init supplies the real one.
            UserCharacterObject = new UserCharacterObject ();
        }
        public void Init (UserCharacterObject userCharacterObject)
        {
            // Base setup runs before this panel's own fields are filled.
            base.Init ();
            UserCharacterObject = userCharacterObject;
            // Init needs a non-null character, since its DesireItemId is read here and again by
            // ServeAction.
            UserItemObject = UserDataService.GetUserItemObject (userCharacterObject.DesireItemId);
            RequirementStructureIcon = UserItemObject.StructureIconName;
        }

        private ICommand _ServeCommand;
        public ICommand ServeCommand
        {
            get 
            {
                return _ServeCommand ?? (_ServeCommand = new MvxCommand (DoServe));
            }
        }

        void DoServe ()
        {
            ActionFailReason actionFailReason = ServeAction ();
            // A result of None means ServeAction already closed the panel and published the
            // message, so nothing is left to do.
            if (actionFailReason != ActionFailReason.None) 
            {
                ItemRequirementObject itemRequirementObject = UserDataService.CreateItemRequirementObject (UserCharacterObject.DesireItemId, UserCharacterObject.DesireItemQuantity);
                // The callback ignores whether every item was bought and simply calls ServeAction
                // again, dropping its result.
                HUDViewModel.ActionFailReasonHandle (actionFailReason, (bool isAllItemBought) => { ServeAction (); }, "pet_item", new ItemRequirementObject[] { itemRequirementObject });    
            }
        }
        ActionFailReason ServeAction ()
        {
            ActionFailReason actionFailReason = ActionFailReason.None;
            if (UserDataService.CanSpendItem (UserCharacterObject.DesireItemId, UserCharacterObject.DesireItemQuantity)) 
            {
                // The panel is closed before the serve message goes out.
                DoClose ();
                ServeCharacterMessage msg = new ServeCharacterMessage (this);
                msg.UserCharacterId = UserCharacterObject.UserCharacterId;
                // The icon comes from a fresh lookup of the desired item, not from the cached
                // UserItemObject.
                msg.IconName = UserDataService.GetUserItemObject (UserCharacterObject.DesireItemId).IconName;
                Publish (msg);
            }
            else 
            {
                actionFailReason = ActionFailReason.NotEnoughItem;        
            }
            return actionFailReason;
        }
    }
}
