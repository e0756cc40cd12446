/*
 * Keeps a factory structure's queued items in four bindable slots plus a total count, and decides
 * what a tap does while the structure is idle. Init and OnUserFactoryItemUpdated both reload the
 * slots through UpdateFactoryItem, using the structure's id. DoPerformActionWhenIdle looks only at
 * the first slot. If that slot holds an item, the tap collects it, opens storage or shows a popup;
 * if it is empty, the tap opens the factory panel. OnUserStructureActionFinished runs the base
 * handler first and then raises the animation flag.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FactoryViewModel : UserStructureViewModel
{
	public FactoryViewModel() {}

    /// <summary>
    /// Holds the first entry of the list that UpdateFactoryItem loads, or null when the list is
    /// empty; it is the only slot the idle tap collects from.
    /// </summary>
    private UserItemObject _FactoryItemObject1;
    public UserItemObject FactoryItemObject1
    {
        get { return _FactoryItemObject1; }
        set
        {
            _FactoryItemObject1 = value;
            RaisePropertyChanged(() => FactoryItemObject1);
        }
    }

    /// <summary>
    /// Second list entry, or null when the list has fewer than two items.
    /// </summary>
    private UserItemObject _FactoryItemObject2;
    public UserItemObject FactoryItemObject2
    {
        get { return _FactoryItemObject2; }
        set
        {
            _FactoryItemObject2 = value;
            RaisePropertyChanged(() => FactoryItemObject2);
        }
    }

    private UserItemObject _FactoryItemObject3;
    public UserItemObject FactoryItemObject3
    {
        get { return _FactoryItemObject3; }
        set
        {
            _FactoryItemObject3 = value;
            RaisePropertyChanged(() => FactoryItemObject3);
        }
    }

    private UserItemObject _FactoryItemObject4;
    public UserItemObject FactoryItemObject4
    {
        get { return _FactoryItemObject4; }
        set
        {
            _FactoryItemObject4 = value;
            RaisePropertyChanged(() => FactoryItemObject4);
        }
    }

    /// <summary>
    /// Holds the full list count, which can be larger than four even though only four slots are
    /// exposed.
    /// </summary>
    private int _UserFactoryItemCount;
    public int UserFactoryItemCount
    {
        get { return _UserFactoryItemCount; }
        set
        {
            _UserFactoryItemCount = value;
            RaisePropertyChanged(() => UserFactoryItemCount);
        }
    }

    /// <summary>
    /// Set to true after every finished structure action; this class never sets it back to false.
    /// </summary>
    private bool _IsUpdateAnimation;
    public bool IsUpdateAnimation
    {
        get { return _IsUpdateAnimation; }
        set
        {
            _IsUpdateAnimation = value;
            RaisePropertyChanged(() => IsUpdateAnimation);
        }
    }

    /// <summary>
    /// This class only ever sets it to "Tap", on an idle tap with an empty first slot while the
    /// structure is not crafting.
    /// </summary>
    private string _AnimationName;
    public string AnimationName
    {
        get { return _AnimationName; }
        set
        {
            _AnimationName = value;
            RaisePropertyChanged(() => AnimationName);
        }
    }

    public override void Init(UserStructureObject userStructureObject)
    {
        base.Init(userStructureObject);
        UpdateFactoryItem();
    }

    public void OnUserFactoryItemUpdated(object sender, UserFactoryItemUpdatedEventArgs e)
    {
        UpdateFactoryItem();

        // The XP effect is shown only for a positive gain; a gain of zero leaves EffectType and
        // EarnEffectAmount at their previous values.
        if(e.EarnXp > 0) 
        {
            EffectType = "xp";
            EarnEffectAmount = e.EarnXp;
        }
    }

    public void UpdateFactoryItem()
    {
        // Slots are filled by position. For example, a list of 5 items fills all four slots and
        // sets the count to 5, while a list of 2 sets slots three and four to null and the count
        // to 2.
        List<UserItemObject> userItemObjectList = UserDataService.GetUserFactoryItemByUserStructureId(UserStructureObject.UserStructureId);
        FactoryItemObject1 = userItemObjectList.Count > 0 ? userItemObjectList.First() : null;        
        FactoryItemObject2 = userItemObjectList.Count > 1 ? userItemObjectList.Skip(1).First() : null;        
        FactoryItemObject3 = userItemObjectList.Count > 2 ? userItemObjectList.Skip(2).First() : null;        
        FactoryItemObject4 = userItemObjectList.Count > 3 ? userItemObjectList.Skip(3).First() : null;
        UserFactoryItemCount = userItemObjectList.Count;
    }

    public override void OnUserStructureActionFinished(object sender, UserStructureActionFinishedEventArgs e)
    {
        base.OnUserStructureActionFinished(sender, e);

        IsUpdateAnimation = true;
    }

    protected override void DoPerformActionWhenIdle()
    {
        if(FactoryItemObject1 != null)
        {
            // When an item cannot be earned, the fallback is the storage panel if any storage
            // exists, and otherwise a repair popup.
            if(UserDataService.CanEarnItem())
            {
                // The earn effect appears 3 units above the structure and uses the item's icon and
                // quantity. It is spawned before EarnUserFactoryItem is called, while
                // FactoryItemObject1 still refers to the collected item.
                InteractEffect.EarnItemEffect(UserStructureObject.Position + Vector3.up * 3f, FactoryItemObject1.IconName, FactoryItemObject1.Quantity);
                UserDataService.EarnUserFactoryItem(FactoryItemObject1.UserFactoryItemId);
            }
            else if(UserDataService.GetStorageCount() > 0)
            {
                this.HUDViewModel.SelectedItem = this.HUDViewModel.StoragePanelViewModel;
                // The true flag passed here differs from the false that StorageViewModel passes
                // when storage is tapped directly.
                this.HUDViewModel.StoragePanelViewModel.Init(UserDataService.GetUserStructureObject("storage", string.Empty), true);   
            }
            else
            {
                EffectPopUpText = "Repair storage first";
            }
        }
        else
        {
            // The tap animation is skipped while the structure is crafting, but the factory panel
            // still opens.
            if(!UserStructureObject.IsCrafting) AnimationName = "Tap";

            this.HUDViewModel.FactoryPanelViewModel.Init(UserStructureObject);
            this.HUDViewModel.SelectedItem = this.HUDViewModel.FactoryPanelViewModel;
        }
    }
}
