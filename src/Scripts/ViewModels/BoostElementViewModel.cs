/*
 * Represents one structure row in the boost panel: it holds the user structure, its boost objects,
 * the ratings and the item requirements for the next boost, and raises a property-change
 * notification when each is set. The upgrade command does no work itself; it hands this instance
 * to whatever OnBoostDelegte the owner assigned, so the owning panel decides whether to boost or
 * to report missing items. CanUpgradeCommand lets the view push the affordability flag back in.
 * Refresh recomputes the rating and the requirements from UserDataService after inventory or boost
 * state changes.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using BrineTor.ViewModels;
using UnityEngine;
using BrineTor.Services;

public class BoostElementViewModel : BaseItemElementViewModel
{
    public delegate void BoostDelegte(BoostElementViewModel vm);
    /// <summary>
    /// Set by the owning panel when it creates the row; if it is left null, the upgrade command
    /// does nothing.
    /// </summary>
    public BoostDelegte OnBoostDelegte;
    private UserStructureObject _UserStructureObject;
    private List<UserStructureBoostObject> _UserStructureBoostObject;
    private int _TotalBoostRating;
    private bool _IsMaxBoosting;

    private List<ItemRequirementObject> _ItemRequirementObjectList;
    /// <summary>
    /// Starts true, so a row counts as upgradable until the view reports otherwise through
    /// CanUpgradeCommand.
    /// </summary>
    private bool _CanUpgrade = true;

    public UserStructureObject UserStructureObject
    {
        set
        {
            _UserStructureObject = value;
            RaisePropertyChanged(() => UserStructureObject);
         
        }
        get
        {
            return _UserStructureObject;
        }
    }

    public List<UserStructureBoostObject> UserStructureBoostObjectList
    {
        set
        {
            _UserStructureBoostObject = value;
            RaisePropertyChanged(() => UserStructureBoostObjectList);
        }
        get
        {
            return _UserStructureBoostObject;
        }
    }

    public int TotalBoostRating
    {
        set
        {
            // The equality check skips the notification when Refresh recomputes an unchanged
            // rating.
            if (_TotalBoostRating == value)
                return;
            _TotalBoostRating = value;
            RaisePropertyChanged(() => TotalBoostRating);
        }
        get
        {
            return _TotalBoostRating;
        }
    }

    /// <summary>
    /// Plain auto-property with no change notification. It is added to TotalBoostRating to pick the
    /// requirement tier: a start of 2 plus a total of 3 asks for the requirements of rating 5.
    /// </summary>
    public int StartBoostRating { set; get; }

    public bool IsMaxBoosting
    {
        set
        {
            if (_IsMaxBoosting == value)
                return;
            _IsMaxBoosting = value;
            RaisePropertyChanged(() => IsMaxBoosting);
        }
        get
        {
            return _IsMaxBoosting;
        }
    }

    public bool CanUpgrade
    {
        set
        {
            if (_CanUpgrade == value)
                return;
            _CanUpgrade = value;
            RaisePropertyChanged(() => CanUpgrade);
        }
        get
        {
            return _CanUpgrade;
        }
    }

    public List<ItemRequirementObject> ItemRequirementObjectList
    {
        set
        {
            _ItemRequirementObjectList = value;
            RaisePropertyChanged(() => ItemRequirementObjectList);
        }
        get
        {
            return _ItemRequirementObjectList;
        }
    }

    private ICommand _UpgradeCommand;
    public ICommand UpgradeCommand
    {
        get
        {
            // Created lazily on first access and then reused, so every binding gets the same
            // command instance.
            return _UpgradeCommand ?? (_UpgradeCommand = new MvxCommand(DoUpgrade));
        }
    }

    void DoUpgrade()
    {
        if (OnBoostDelegte != null)
            OnBoostDelegte(this);
    }
    
    private ICommand _CanUpgradeCommand;
    public ICommand CanUpgradeCommand
    {
        get
        {
            // Takes a bool parameter from the view; in this class it is the only path that changes
            // CanUpgrade after construction.
            return _CanUpgradeCommand ?? (_CanUpgradeCommand = new MvxCommand<bool>(DoCanUpgrade));
        }
    }


    void DoCanUpgrade(bool canUpgrade)
    {
        CanUpgrade = canUpgrade;
    }

    public BoostElementViewModel Refresh()
    {
        TotalBoostRating = UserDataService.GetStructureBoostTotalRating(UserStructureObject);
        // Assigning the property to itself fires its change notification even though the object is
        // unchanged, so bindings on the structure read it again.
        UserStructureObject = UserStructureObject;
        // Must run after TotalBoostRating is updated above, because the requirement lookup uses
        // the new total plus StartBoostRating.
        ItemRequirementObjectList = UserDataService.GetStructureBoostItemRequirement(TotalBoostRating + StartBoostRating);
        return this;
    }

    public void Init(ItemRequirementObject itemRequirementObject)
    {
    }
}
