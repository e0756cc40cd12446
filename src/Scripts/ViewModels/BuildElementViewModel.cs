/*
 * Backs one entry of the build menu, which is a structure or a character depending on which status
 * object Init receives. Init copies the coin and gem costs, the item requirements and a display
 * name from that object and sets ElementType, leaving the other status object null. The pre-build
 * command passes the structure id to UserDataService. The buy command takes the character purchase
 * path and, on failure, hands the requirements and costs to the HUD, which can retry once all
 * items are bought. HasUserStructure checks whether a matching user structure in the broken state
 * exists.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using UnityEngine;
using BrineTor.Services;

public class BuildElementViewModel : BaseViewModel
{
    public enum BuildElementType
    {
        Structure,
        Character
    }
    private BuildElementType _ElementType;
    private List<ItemRequirementObject> _ItemRequirementList;
    private int _RequireCoin;
    private int _RequireGem;
    private bool _IsAllItemBought;
    public StructureStatusObject StructureStatusObject { get; set; }
    public CharacterStatusObject CharacterStatusObject { get; set; }
    /// <summary>
    /// Set by Init to a name from UserDataService.GetStatisticName and passed to the HUD when a
    /// purchase fails.
    /// </summary>
    public string objectName { set; get; }

    public int UnlockLevel
    {
        get 
        {   
            // Falls back to the character when no structure is set, so it needs Init to have set
            // at least one status object.
            return StructureStatusObject == null ? CharacterStatusObject.UnlockLevel : StructureStatusObject.UnlockLevel;
        }
    }

    public BuildElementType ElementType
    {
        set
        {
            _ElementType = value;
            RaisePropertyChanged(() => ElementType);
        }
        get
        {
            return _ElementType;
        }
    }

    public List<ItemRequirementObject> ItemRequirementList
    {
        set
        {
            _ItemRequirementList = value;
            RaisePropertyChanged(() => ItemRequirementList);
        }
        get
        {
            return _ItemRequirementList;
        }
    }

    public int RequireCoin
    {
        set
        {
            _RequireCoin = value;
            RaisePropertyChanged(() => RequireCoin);
        }
        get
        {
            return _RequireCoin;
        }
    }

    public int RequireGem
    {
        set
        {
            _RequireGem = value;
            RaisePropertyChanged(() => RequireGem);
        }
        get
        {
            return _RequireGem;
        }
    }

    public bool IsAllItemBought
    {
        set
        {
            _IsAllItemBought = value;
            RaisePropertyChanged(() => IsAllItemBought);
        }
        get
        {
            return _IsAllItemBought;
        }
    }




    private ICommand _PreBuildCommand;

    public ICommand PreBuildCommand
    {
        get
        {
            return _PreBuildCommand ?? (_PreBuildCommand = new MvxCommand(DoPreBuild));
        }
    }


    void DoPreBuild()
    {
        // Reads StructureStatusObject, so it applies only to structure entries.
        UserDataService.PreBuildStructure(StructureStatusObject.StructureId);
    }

    private ICommand _BuyCommand;

    public ICommand BuyCommand
    {
        get
        {
            return _BuyCommand ?? (_BuyCommand = new MvxCommand(DoBuy));
        }
    }


    void DoBuy()
    {
        // Any reason other than None goes to the HUD together with the requirements, the unlock
        // level, both costs and the name.
        var failReason = BuyAction();
        if (failReason != ActionFailReason.None)
        {
            HUDViewModel.ActionFailReasonHandle(failReason,
                                                ItemRequirementList,
                                                CharacterStatusObject.UnlockLevel,
                                                RequireCoin,
                                                RequireGem,
                                                delegate(bool isAllItemBought)
                                                    {
                                                        // The retry's result is discarded, so a second
                                                        // failure is not reported.
                                                        if (isAllItemBought)
                                                        {
                                                            BuyAction();
                                                        }
                                                    },
                                                objectName,
                                                null);
        }
    }

    private ActionFailReason BuyAction()
    {
        ActionFailReason actionFailReason;
        // The out value is returned whether or not the check passes, so the caller always sees the
        // reason set by CanBuyCharacter.
        if (UserDataService.CanBuyCharacter(CharacterStatusObject, out actionFailReason))
        {
            UserDataService.BuyCharacter(CharacterStatusObject);
        }
        return actionFailReason;
    }

    /// <summary>
    /// If both objects are given, the structure branch is taken. If neither is given, only the two
    /// status properties are set, both to null.
    /// </summary>
    public void Init(StructureStatusObject structureStatusObject = null, CharacterStatusObject characterStatusObject = null)
    {
        StructureStatusObject = structureStatusObject;
        CharacterStatusObject = characterStatusObject;
        if (StructureStatusObject != null)
        {
            // Requirements are looked up for the next copy of the structure: with a StructureCount
            // of 2, the count passed is 3.
            ItemRequirementList = UserDataService.GetItemRequirementList("build", StructureStatusObject.StructureId, structureStatusObject.StructureCount + 1);
            RequireCoin = StructureStatusObject.RequireCoin;
            RequireGem = StructureStatusObject.RequireGem;
            ElementType = BuildElementType.Structure;
            objectName = UserDataService.GetStatisticName(UserDataService.GetGameSystemByStructureType(structureStatusObject.StructureType), structureStatusObject.StructureName);
        }
        else if (CharacterStatusObject != null)
        {
            // Characters use the "character" category and always pass 0 as the count.
            ItemRequirementList = UserDataService.GetItemRequirementList("character", CharacterStatusObject.CharacterId, 0);
            RequireCoin = CharacterStatusObject.RequireCoin;
            RequireGem = CharacterStatusObject.RequireGem;
            ElementType = BuildElementType.Character;
            objectName = UserDataService.GetStatisticName(CharacterStatusObject.CharacterType, CharacterStatusObject.CharacterName);
        }
    }

    public void LogTutorialStatistic()
    {
        // Logs the completion only when the tutorial step named BuildButton1 has started.
        if (UserDataService.IsTutorialStarted("BuildButton1"))
        {
            StatisticsService.LogTutorialComplete(0, "start_drag_build");
        }
    }

    public bool HasUserStructure()
    {
        bool hasUserStructure = false;

        // Looks up the user's structure by this entry's structure type and name.
        UserStructureObject structureObject = UserDataService.GetUserStructureObject(StructureStatusObject.StructureType, StructureStatusObject.StructureName);
        // The result is true only when such a structure exists and its ActionType is "broken"; a
        // missing structure or any other action type gives false.
        if (structureObject != null && structureObject.ActionType == "broken")
        {
            hasUserStructure = true;

        }

        return hasUserStructure;
    }
}
