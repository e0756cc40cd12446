/*
 * One recipe-book entry for a special wine. Claiming copies the wine's RewardGem into
 * RewardGemEffect for the view and asks UserDataService to grant the first-time-crafted reward.
 * The material command rebuilds MaterialList from the wine's requirement items.
 */
using BrineTor.Models;
using BrineTor.Services;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.Generic;
using UnityEngine;
using System.Windows.Input;

public class RecipeBookElementViewModel : BaseViewModel
{   
    public List<SpecialWineItemRequirementObject> MaterialList;

    private SpecialWineObject _SpecialWineObject;
    public SpecialWineObject SpecialWineObject
    {
        get { return _SpecialWineObject; }
        set { 
            _SpecialWineObject = value;
            RaisePropertyChanged(() => SpecialWineObject);
        }
    }

    private int _RewardGemEffect;
    public int RewardGemEffect
    {
        get { return _RewardGemEffect; }
        set { 
            _RewardGemEffect = value;
            RaisePropertyChanged(() => RewardGemEffect);
        }
    }

    /// <summary>
    /// Each read of this property builds a new command object.
    /// </summary>
    public ICommand ClaimClickedCommand
    {
        get
        {
            return new MvxCommand(DoClaim);
        }
    }

    void DoClaim()
    {
        // Reads the backing field, so SpecialWineObject must be set before the command runs.
        RewardGemEffect = _SpecialWineObject.RewardGem;
        UserDataService.EarnSpecialWineFirstTimeCraftedReward(_SpecialWineObject);
    }

    public ICommand GetItemMaterialCommand
    {
        get
        {
            return new MvxCommand(DoGetItemMaterial);
        }
    }

    void DoGetItemMaterial()
    {
        // The list is replaced rather than cleared, and MaterialList raises no change
        // notification.
        MaterialList = new List<SpecialWineItemRequirementObject>();
        foreach(var sp in UserDataService.GetSpecialWineRequirementItemObjectList(SpecialWineObject)){
            MaterialList.Add(sp);
        }
    }
}
