/*
 * Builds and keeps up to date the special wine storage panel for one storage structure: a list of
 * wine elements and a parallel list of shelves, one shelf for each row of three slots. Init fills
 * the lists from the user's wines, pads them with empty slots up to the structure's capacity, adds
 * locked shelves as needed, and then subscribes to the structure's Rating. When Rating changes,
 * OnRatingChanged appends only the newly gained slots and shelves instead of rebuilding. Clicking
 * the upgrade shelf runs the upgrade through UserDataService, and the HUD handles any failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using Cirrious.CrossCore.Core;

namespace BrineTor.ViewModels
{
    public class SpecialWineStoragePanelViewModel : BaseUserDataPanelViewModel
    {
        private ObservableCollection<SpecialWineStorageElementViewModel> _SpecialWineStorageList;
        public ObservableCollection<SpecialWineStorageElementViewModel> SpecialWineStorageList
        {
            get { return _SpecialWineStorageList; }
            set
            {
                _SpecialWineStorageList = value;
                RaisePropertyChanged(() => SpecialWineStorageList);
            }
        }

        private ObservableCollection<ShelfElementViewModel> _ShelfList;
        public ObservableCollection<ShelfElementViewModel> ShelfList
        {
            get { return _ShelfList; }
            set
            {
                _ShelfList = value;
                RaisePropertyChanged(() => ShelfList);
            }
        }

        /// <summary>
        /// Init turns this off for storages of three slots or fewer, and any later rating change
        /// turns it back on.
        /// </summary>
        private bool _IsScrollable = true;
        public bool IsScrollable
        {
            get { return _IsScrollable; }
            set
            {
                _IsScrollable = value;
                RaisePropertyChanged(() => IsScrollable);
            }
        }

        private bool _UpdateShelfGrid = true;
        public bool UpdateShelfGrid
        {
            get { return _UpdateShelfGrid; }
            set
            {
                _UpdateShelfGrid = value;
                RaisePropertyChanged(() => UpdateShelfGrid);
            }
        }

        private UserStructureObject _UserStructureObject;
        public UserStructureObject UserStructureObject
        {
            get { return _UserStructureObject; }
            set
            {
                _UserStructureObject = value;
                RaisePropertyChanged(() => UserStructureObject);
            }
        }

        private StructureStatusObject _StructureStatusObject;

        public StructureStatusObject StructureStatusObject
        {
            get { return _StructureStatusObject; }
            set
            {
                _StructureStatusObject = value;
                RaisePropertyChanged(() => StructureStatusObject);
            }
        }

        private void OnShelfItemClicked()
        {
            DoUpgradeCommand();
        }

        private void OnWineItemClicked(BaseItemElementViewModel vm)
        {
        }

        /// <summary>
        /// Press handlers are attached only to storage elements built in Init; the press state
        /// directly shows or hides that item's info panel.
        /// </summary>
        private void OnWineItemPressed(BaseItemElementViewModel vm,bool state)
        {
            SpecialWineStorageElementViewModel wineItemViewModel = vm as SpecialWineStorageElementViewModel;
            wineItemViewModel.IsShowInfoPanel = state;
        }

        public void Init(UserStructureObject userStructureObject, bool StorageAlert = false)
        {
            base.Init();
            Publish(new RemovePreBuildStructureMessage(this));
            ObservableCollection<SpecialWineStorageElementViewModel> ItemList = new ObservableCollection<SpecialWineStorageElementViewModel>();
            ObservableCollection<ShelfElementViewModel> GridList = new ObservableCollection<ShelfElementViewModel>();

            UserStructureObject = userStructureObject;
            List<UserItemObject> userItemList = UserDataService.GetUserWineItemList();
            if (UserStructureObject != null)
            {
                // Paired with RegisterDisposables at the end of this block, so each call to Init
                // subscribes again from a cleared set.
                ClearDisposables();

                int max = UserStructureObject.StorageCount;

                int index = 0;
                // All of the user's wines are listed with no cap at max; if there are more wines
                // than capacity, the padding loop below adds nothing.
                foreach (UserItemObject userItem in userItemList)
                {
                    ItemList.Add(new SpecialWineStorageElementViewModel()
                    {
                        UserItemObject = userItem,
                        OnClickDelegate = OnWineItemClicked,
                        OnPressDelegate = OnWineItemPressed,
                        StarCount = userItem.Quality,
                    });
                    if (index % 3 == 0)
                        GridList.Add(new ShelfElementViewModel());
                    index++;
                }
                // Pads up to capacity with placeholder elements that have no handlers, still
                // adding a shelf at indices 0, 3, 6 and so on. Example: 5 wines and max 9 give
                // shelves at 0 and 3 from the first loop, then 4 empty slots at 5 to 8 and one
                // more shelf at 6, so 9 elements on 3 shelves.
                for (int i = index; i < max; i++)
                {
                    ItemList.Add(new SpecialWineStorageElementViewModel()
                    {
                        UserItemObject = new UserItemObject(),
                        StarCount = 0
                    });
                    if (i % 3 == 0)
                        GridList.Add(new ShelfElementViewModel());
                }

                // While the structure can still be upgraded, one extra locked shelf offers the
                // upgrade at its gem cost; StorageAlert only controls its alert effect.
                if (!UserStructureObject.IsMaxRating)
                {
                    StructureStatusObject = UserDataService.GetUpgradeStructureStatusObject(UserStructureObject);
                    GridList.Add(new ShelfElementViewModel()
                    {
                        IsLock = true,
                        IsShowSpendGemButton = true,
                        IsShowAlertEffect = StorageAlert,
                        Cost = StructureStatusObject.RequireGem,
                        OnShelfItemClicked = OnShelfItemClicked
                    });
                }

                // A storage this small fits in one row, so scrolling is turned off and a further
                // locked shelf is appended; OnRatingChanged removes the last shelf again when the
                // list has three or fewer elements.
                if (max <= 3)
                {
                    IsScrollable = false;
                    GridList.Add(new ShelfElementViewModel()
                    {
                        IsLock = true
                    });
                }

                // Both lists are built locally and assigned in one step each, so bindings see one
                // property change per list; if UserStructureObject is null, nothing is assigned or
                // subscribed.
                SpecialWineStorageList = ItemList;
                ShelfList = GridList;
                RegisterDisposables();
            }
        }

        public override void RegisterDisposables()
        {
            base.RegisterDisposables();
            // A weak subscription, so it does not keep the panel alive on its own; it calls
            // OnRatingChanged whenever the structure's Rating property changes.
            AddDisposable(UserStructureObject.WeakSubscribe(() => UserStructureObject.Rating, OnRatingChanged));
        }

        private void OnRatingChanged(object sender = null, PropertyChangedEventArgs e = null)
        {
            // def is the capacity gained at this rating: the current StorageCount minus the
            // StorageCount of the previous rating. Example: 6 slots at the previous rating and 9
            // now give def 3.
            int def = UserStructureObject.StorageCount - UserDataService.GetStructureRating(UserStructureObject.StructureId, UserStructureObject.Rating - 1).StorageCount;
            ObservableCollection<SpecialWineStorageElementViewModel> ItemList = new ObservableCollection<SpecialWineStorageElementViewModel>();
            ObservableCollection<ShelfElementViewModel> GridList = new ObservableCollection<ShelfElementViewModel>();

            for (int i = 0; i < def; i++)
            {
                ItemList.Add(new SpecialWineStorageElementViewModel()
                {
                    UserItemObject = new UserItemObject() { ItemName = "Empty" }
                });
                // With def 3, only i 0 adds a shelf; that shelf is locked and offers the next
                // upgrade, while the existing shelves, including the one just used, are unlocked
                // below. At max rating no shelf is added.
                if (i % 3 == 0 && !UserStructureObject.IsMaxRating)
                {
                    StructureStatusObject = UserDataService.GetUpgradeStructureStatusObject(UserStructureObject);
                    GridList.Add(new ShelfElementViewModel()
                    {
                        IsLock = true,
                        IsShowSpendGemButton = true,
                        Cost = StructureStatusObject.RequireGem,
                        OnShelfItemClicked = OnShelfItemClicked
                    });
                }
            }

            //删减最后一行的Lock Shelf
            if (SpecialWineStorageList.Count <= 3)
            {
                ShelfList.RemoveAt(ShelfList.Count - 1);
            }
            //重置最后一次升级的Shelf
            foreach (ShelfElementViewModel vm in ShelfList)
            {
                vm.IsLock = false;
                vm.IsShowSpendGemButton = false;
            }
            IsScrollable = true;
            SpecialWineStorageList.AddRange(ItemList);
            ShelfList.AddRange(GridList);

            UpdateShelfGrid = true;
        }

        private void DoUpgradeCommand()
        {
            ActionFailReason reason;
            // On failure the HUD receives the reason along with the unlock level, coin cost and
            // gem cost from StructureStatusObject; its callback tries the upgrade once more and
            // ignores that second result.
            if ((reason = UpgradeAction()) != ActionFailReason.None)
                HUDViewModel.ActionFailReasonHandle(reason, null, StructureStatusObject.UnlockLevel, StructureStatusObject.RequireCoin, StructureStatusObject.RequireGem, (bool isAllItemBought) =>
                {
                    UpgradeAction();
                });
        }

        private ActionFailReason UpgradeAction()
        {
            ActionFailReason reason;
            // reason is returned whether or not the upgrade ran, and callers treat
            // ActionFailReason.None as success.
            if (UserDataService.CanUpgradeUserStructure(UserStructureObject, out reason))
            {
                UserDataService.UpgradeUserStructure(UserStructureObject);
            }
            return reason;
        }
    }
}
