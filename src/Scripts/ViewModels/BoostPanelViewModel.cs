/*
 * Drives the boost panel as a three-step state machine held in CurrentSelectType. In the Structure
 * state it shows one BoostElementViewModel per boostable user structure, in the Boost state it
 * shows the boost objects of the chosen structure, and successive close requests step it back to
 * Close. Init builds the row list from UserDataService and wires each row's delegate to
 * OnStructureSelected, which either switches to Boost or first asks the HUD to deal with missing
 * items. Boosting through BoostItemClickCommand refreshes every row and returns to Structure, and
 * DoClose steps back one state at a time before letting the base class close.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;
using System.Collections.ObjectModel;

public class BoostPanelViewModel : BaseViewModel
{
    public enum BoostSelectType
    {
        Structure,
        Boost,
        Close
    }

    private ObservableCollection<BoostElementViewModel> _UpgradeItemRequirementList;
    private BoostSelectType _CurrentSelectType;
    private List<UserStructureBoostObject> _UserStructureBoostObjectList;
    /// <summary>
    /// Public field with no change notification; Init sets it from its argument, which defaults to
    /// null.
    /// </summary>
    public UserStructureObject UserStructureObject;

    public ObservableCollection<BoostElementViewModel> UpgradeItemRequirementList
    {
        set
        {
            _UpgradeItemRequirementList = value;
            RaisePropertyChanged(() => UpgradeItemRequirementList);
        }
        get
        {
            return _UpgradeItemRequirementList;
        }
    }

    public BoostSelectType CurrentSelectType
    {
        set
        {
            _CurrentSelectType = value;
            RaisePropertyChanged(() => CurrentSelectType);
        }
        get
        {
            return _CurrentSelectType;
        }
    }

    public List<UserStructureBoostObject> UserStructureBoostObjectList
    {
        set
        {
            _UserStructureBoostObjectList = value;
            RaisePropertyChanged(() => UserStructureBoostObjectList);
        }
        get
        {
            return _UserStructureBoostObjectList;
        }

    }

    /// <summary>
    /// Called by a row's upgrade command through OnBoostDelegte.
    /// </summary>
    void OnStructureSelected(BoostElementViewModel vm)
    {
        if (vm.CanUpgrade)
        {
            SetBoostState(vm); 
        }
        else
        {
            // When the row is flagged as not upgradable, the HUD gets the requirements for the
            // row's next tier. Its callback refreshes every row, since items may have been bought,
            // and enters Boost only if it reports that all items were bought.
            HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughItem, delegate(bool isAllItemBought)
                                                              {
                                                                  foreach (BoostElementViewModel viewModel in UpgradeItemRequirementList)
                                                                  {
                                                                      viewModel.Refresh();
                                                                  }
                                                                  if (isAllItemBought)
                                                                  {
                                                                      SetBoostState(vm);
                                                                  }
                                                              },
                                                              UserDataService.GetStructureBoostItemRequirement(vm.TotalBoostRating + vm.StartBoostRating));
        }
    }

    private void SetBoostState(BoostElementViewModel vm)
    {
        // The panel holds the same list reference as the row, and the list is set before the state
        // switch so it is already in place when Boost is entered.
        UserStructureBoostObjectList = vm.UserStructureBoostObjectList;
        CurrentSelectType = BoostSelectType.Boost;
    }

    /// <summary>
    /// Rebuilds the whole row list on each call and always ends in the Structure state.
    /// </summary>
    public void Init(UserStructureObject userStructureObject = null)
    {
        Publish(new RemovePreBuildStructureMessage(this));

        UserStructureObject = userStructureObject;
        var itemElementViewModels = new ObservableCollection<BoostElementViewModel>();
        foreach (UserStructureObject userStructure in UserDataService.GetUserStructureListForUserStructureBoost())
        {
            // Both ratings are read once and reused for the row's own properties and for its
            // requirement lookup, which uses their sum.
            var startBoostRating = UserDataService.GetStructureBoostStartBoostRating(userStructure);
            var totalBoostRating = UserDataService.GetStructureBoostTotalRating(userStructure);
            itemElementViewModels.Add(
                new BoostElementViewModel()
                    {
                        UserStructureObject = userStructure,
                        OnBoostDelegte = OnStructureSelected,
                        UserStructureBoostObjectList = UserDataService.GetUserStructureBoostObjectListByUserStructureObject(userStructure),
                        TotalBoostRating = totalBoostRating,
                        StartBoostRating = startBoostRating,
                        ItemRequirementObjectList = UserDataService.GetStructureBoostItemRequirement(totalBoostRating + startBoostRating)
                    });
        }

        // The collection is replaced as a whole, so bindings get a single change notification for
        // the new list.
        UpgradeItemRequirementList = itemElementViewModels;
        CurrentSelectType = BoostSelectType.Structure;
    }

    private BoostElementViewModel CreateViewModel(ItemRequirementObject itemRequirementObject)
    {
        var viewModel = new BoostElementViewModel();
        viewModel.Init(itemRequirementObject);
        return viewModel;
    }

    private ICommand _BoostItemClickCommand;

    public ICommand BoostItemClickCommand
    {
        get
        {
            return _BoostItemClickCommand ?? (_BoostItemClickCommand = new MvxCommand<UserStructureBoostObject>(DoBoostItem));
        }
    }

    void DoBoostItem(UserStructureBoostObject userStructureBoostObject)
    {
        // If the boost cannot be afforded, the upgrade is skipped without any report, but the rows
        // are still refreshed and the panel still returns to Structure.
        if (UserDataService.CanUpgradeStructureBoost(userStructureBoostObject))
            UserDataService.UpgradeStructureBoost(userStructureBoostObject);
        foreach (BoostElementViewModel viewModel in UpgradeItemRequirementList)
        {
            viewModel.Refresh();
        }
        CurrentSelectType = BoostSelectType.Structure;
    }
    /// <summary>
    /// Each close request steps back one state: Boost goes to Structure and Structure goes to
    /// Close, and both return false without calling the base. Only a request made in the Close
    /// state reaches base.DoClose, so from Boost it takes three requests.
    /// </summary>
    protected override bool DoClose()
    {
        if (CurrentSelectType == BoostSelectType.Boost)
        {
            CurrentSelectType = BoostSelectType.Structure;
            return false;
        }
        else if (CurrentSelectType == BoostSelectType.Structure)
        {
            CurrentSelectType = BoostSelectType.Close;
            return false;
        }
        else
            return base.DoClose();
    }

}
