/*
 * Holds the wine item and star count shown by the special wine reward panel, raising change
 * notifications so the view refreshes when either is set. Init first publishes a message to remove
 * a pre-built structure and then stores the item.
 */
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;

namespace BrineTor.ViewModels
{
    public class SpecialWineRewardPanelViewModel : BaseViewModel
    {
        private UserItemObject _UserWineItemObject;

        public UserItemObject UserWineItemObject
        {
            get { return _UserWineItemObject; }
            set
            {
                _UserWineItemObject = value;
                RaisePropertyChanged(() => UserWineItemObject);
            }
        }

        private int _StarCount;
        public int StarCount
        {
            get { return _StarCount; }
            set
            {
                _StarCount = value;
                RaisePropertyChanged(() => StarCount);
            }
        }

        public void Init(UserItemObject userWineItemObject)
        {
            Publish(new RemovePreBuildStructureMessage(this));
            UserWineItemObject = userWineItemObject;
        }
    }
}
