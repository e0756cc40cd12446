/*
 * Backs the build panel: it keeps a bindable list of buildable items for the selected category, a
 * count of new items per category, and a sub-tab cursor for the special category. Init computes
 * the counts, picks a starting category, loads it through DoLoadList and subscribes to
 * UserDataService events. The event handlers then patch list entries in place or force a reload.
 * Every list rebuild goes through DoLoadList, which reads from UserDataService, mostly orders by
 * unlock level, and wraps each entry with CreateViewModel. The Special category has no list of its
 * own and is resolved through UpdateSubTab to one of four sub-types named in SubTabList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using BrineTor.Models.DB;
using BrineTor.Services;
using RAIN.Navigation;
using UnityEngine;

public class BuildPanelViewModel : BaseUserDataPanelViewModel
{
    /// <summary>
    /// Special acts as a parent for the four Special* values: DoLoadList hands it to UpdateSubTab,
    /// so a load through DoLoadList never leaves SelectedType as Special.
    /// </summary>
    public enum BuildSelectType
    {
        Animal,
        Resource,
        Structure,
        ServingSpot,
        Special,
        Decoration,
        SpecialAnimal,
        SpecialWorker,
        SpecialPet,
        SpecialOther
    }

    public enum TargetItemType
    {
        None,
        Structure,
        Character
    }

    /// <summary>
    /// Index into SubTabList; UpdateSubTab keeps it between 0 and SubTabList.Count - 1, but the
    /// public setter does not clamp it.
    /// </summary>
    private int _CurrentSubTabIndex;
    private TargetItemType _TargetType;
    private BuildSelectType _SelectedType;
    /// <summary>
    /// Once set to true, nothing in this class sets it back to false.
    /// </summary>
    private bool _ForceReload;
    private int _AnimalNewCount;
    private int _ResourceNewCount;
    private int _StructureNewCount;
    private int _ServingSpotNewCount;
    private int _SpecialNewCount;
    private int _DecorationNewCount;

    private ICommand _LoadListCommand;
    private ICommand _TargetCommand;
    private ICommand _NextSubTabCommand;
    private ICommand _PreviousSubTabCommand;

    /// <summary>
    /// Starts empty rather than null so the List.Count check in DoLoadList works on the first load.
    /// </summary>
    private ObservableCollection<BuildElementViewModel> _List = new ObservableCollection<BuildElementViewModel>();

    /// <summary>
    /// The order of these entries defines which index UpdateSubTab moves to, and the strings must
    /// match the cases in its switch.
    /// </summary>
    public List<string> SubTabList = new List<string>() {"Animal", "Worker", "Pet", "Other"};

    public BuildPanelViewModel() {}

    public int CurrentSubTabIndex
    {
        get { return _CurrentSubTabIndex; }
        // Like the other setters here, this raises PropertyChanged even when the value is
        // unchanged.
        set
        {
            _CurrentSubTabIndex = value;
            RaisePropertyChanged(() => CurrentSubTabIndex);
        }
    }

    public TargetItemType TargetType
    {
        get { return _TargetType; }
        set
        {
            _TargetType = value;
            RaisePropertyChanged(() => TargetType);
        }
    }

    public BuildSelectType SelectedType
    {
        get { return _SelectedType; }
        set
        {
            _SelectedType = value;
            RaisePropertyChanged(() => SelectedType);
        }
    }

    public bool ForceReload
    {
        get { return _ForceReload; }
        set
        {
            _ForceReload = value;
            RaisePropertyChanged(() => ForceReload);
        }
    }

    public int AnimalNewCount
    {
        get { return _AnimalNewCount; }
        set
        {
            _AnimalNewCount = value;
            RaisePropertyChanged(() => AnimalNewCount);
        }
    }

    public int ResourceNewCount
    {
        get { return _ResourceNewCount; }
        set
        {
            _ResourceNewCount = value;
            RaisePropertyChanged(() => ResourceNewCount);
        }
    }

    public int StructureNewCount
    {
        get { return _StructureNewCount; }
        set
        {
            _StructureNewCount = value;
            RaisePropertyChanged(() => StructureNewCount);
        }
    }

    public int ServingSpotNewCount
    {
        get { return _ServingSpotNewCount; }
        set
        {
            _ServingSpotNewCount = value;
            RaisePropertyChanged(() => ServingSpotNewCount);
        }
    }

    public int SpecialNewCount
    {
        get { return _SpecialNewCount; }
        set
        {
            _SpecialNewCount = value;
            RaisePropertyChanged(() => SpecialNewCount);
        }
    }

    public int DecorationNewCount
    {
        get { return _DecorationNewCount; }
        set
        {
            _DecorationNewCount = value;
            RaisePropertyChanged(() => DecorationNewCount);
        }
    }

    public ObservableCollection<BuildElementViewModel> List
    {
        get { return _List; }
        set
        {
            _List = value;
            RaisePropertyChanged(() => List);
        }
    }

    public void Init()
    {
        // The counts must be computed before the branch below, because the starting category is
        // chosen from them.
        base.Init();

        UpdateNewCount();

        if(!UserDataService.IsInitTutorialFinished())
        {
            // Until the initial tutorial is finished, the panel always opens on Structure,
            // whatever the counts are.
            DoLoadList(BuildSelectType.Structure);
        }
        else
        {
            // Opens the first category in this order that has a new item. With no new items
            // anywhere it falls back to Resource. DecorationNewCount is not consulted.
            if(AnimalNewCount > 0)
                DoLoadList(BuildSelectType.Animal);
            else if(ResourceNewCount > 0)
                DoLoadList(BuildSelectType.Resource);
            else if(StructureNewCount > 0)
                DoLoadList(BuildSelectType.Structure);
            else if(ServingSpotNewCount > 0)
                DoLoadList(BuildSelectType.ServingSpot);
            else if(SpecialNewCount > 0)
                DoLoadList(BuildSelectType.Special);
            else
                DoLoadList(BuildSelectType.Resource);
        }

        //EventHandling
        AddDisposable(UserDataService.UserLevelUp.WeakSubscribe(OnUserLevelUp));
        // The subscriptions are registered through AddDisposable, so their lifetime is tied to
        // this view model.
        AddDisposable(UserDataService.StructureBuilt.WeakSubscribe(OnStructureBuilt));
        AddDisposable(UserDataService.CharacterBought.WeakSubscribe(OnCharacterBought));
        AddDisposable(UserDataService.UpdateBuildPanelItemRequirement.WeakSubscribe(OnUpdateBuildPanelItemRequirement));
    }

    /// <summary>
    /// Each count is queried from UserDataService. Animal and Structure both query "factory" and
    /// differ only in the second argument. Structure and ServingSpot each add two structure types
    /// together, matching the unions that DoLoadList builds for those tabs.
    /// </summary>
    private void UpdateNewCount()
    {
        //Animal
        AnimalNewCount = UserDataService.GetNewStructureCountByType("factory", true, false);

        //Resource
        ResourceNewCount = UserDataService.GetNewStructureCountByType("resource", false, false);

        //Structure
        StructureNewCount = UserDataService.GetNewStructureCountByType("factory", false, false) + UserDataService.GetNewStructureCountByType("special_wine_factory", false, false);

        //ServingSpot
        ServingSpotNewCount = UserDataService.GetNewStructureCountByType("facility", false, false) + UserDataService.GetNewStructureCountByType("serving_spot", false, false);

        //Special
        SpecialNewCount = UserDataService.GetNewStructureCountByType(string.Empty, false, true) + UserDataService.GetNewCharacterCount();

        //Decoration
        DecorationNewCount = 0;
    }

    /// <summary>
    /// After a level-up, each loaded entry is rechecked in place, without rebuilding the list. An
    /// entry stays locked while its UnlockLevel exceeds the user level: with UnlockLevel 5, a user
    /// at level 4 is locked and a user at level 5 is not.
    /// </summary>
    private void OnUserLevelUp(object sender, UserLevelUpEventArgs e)
    {
        foreach (var builtElement in List)
        {
            if (builtElement.CharacterStatusObject != null)
            {
                builtElement.CharacterStatusObject.LevelLocked = builtElement.CharacterStatusObject.UnlockLevel > UserDataService.UserDataObject.UserLevel;
            }

            if (builtElement.StructureStatusObject != null)
            {
                // The allowed maximum is fetched again because it can depend on the new level.
                builtElement.StructureStatusObject.StructureMaxCount = UserDataService.GetStructureMaxCount(builtElement.StructureStatusObject.StructureId);
                builtElement.StructureStatusObject.LevelLocked = builtElement.StructureStatusObject.UnlockLevel > UserDataService.UserDataObject.UserLevel;
            }
        }

        // Counts are refreshed as well, since a new level can add new items to any category.
        UpdateNewCount();
    }

    private void OnStructureBuilt(object sender, StructureBuiltEventArgs e)
    {
        // An id of 0 is ignored; nothing is updated.
        if(e.StructureId == 0)
            return;

        foreach (var builtElement in List)
        {
            if(builtElement.StructureStatusObject != null)
            {
                if(builtElement.StructureStatusObject.StructureId == e.StructureId)
                {
                    // The price shown is for the next copy. If the user owns 2 of this structure,
                    // the coin, gem and item costs are looked up for build number 3.
                    int structureCount = UserDataService.GetUserStructureCount(builtElement.StructureStatusObject.StructureId, true);
                    StructureBuildCount structureBuildCount = UserDataService.GetStructureBuildCount(e.StructureId, structureCount + 1);

                    builtElement.RequireCoin = structureBuildCount.BuildCoin;
                    builtElement.RequireGem = structureBuildCount.BuildGem;
                    builtElement.ItemRequirementList = UserDataService.GetItemRequirementList("build", e.StructureId, structureBuildCount.Count);
                    builtElement.StructureStatusObject.StructureCount = structureCount;

                    // A resource structure that reaches its maximum count needs the whole list
                    // rebuilt, so the loop stops and the flag is raised.
                    if (builtElement.StructureStatusObject.StructureCount == builtElement.StructureStatusObject.StructureMaxCount && builtElement.StructureStatusObject.StructureType == "resource")
                    {
                        ForceReload = true;

                        break;
                    }
                }
            }
        }

        // Because ForceReload is never cleared here, once it is true (LoadListCommand also sets
        // it) every later build event reloads the current category.
        if (ForceReload)
        {
            // forced bypasses the early return in DoLoadList, which would otherwise skip reloading
            // the same, non-empty category.
            DoLoadList(SelectedType, forced: true);
        }

        UpdateNewCount();
    }

    private void OnCharacterBought(object sender, CharacterBoughtEventArgs e)
    {
        // Buying a character only changes the new-item counts. The loaded list is not touched.
        if (e.CharacterId == 0)
            return;

        UpdateNewCount();
    }

    private void OnUpdateBuildPanelItemRequirement(object sender, UpdateBuildPanelItemRequirementEventArgs e)
    {
        foreach (var buildElementViewModel in List)
        {
            // Only entries that require the item that changed are rechecked. An entry with an
            // empty requirement list never matches Any, so it is skipped.
            if (buildElementViewModel.ItemRequirementList.Any(x => x.UserItemObject.ItemId == e.UserItemObject.ItemId))
            {
                // True only when every requirement is met; having 3 of an item that requires 3
                // counts as met.
                buildElementViewModel.IsAllItemBought = buildElementViewModel.ItemRequirementList.All(x => x.UserItemObject.Quantity >= x.RequireQuantity);
            }
        }
    }

    //-------------------------------------------------------------------------------
    //Method
    public ICommand LoadListCommand
    {
        get
        {
            // The command is created lazily on first access and cached, so bindings always receive
            // the same instance.
            return _LoadListCommand ?? (_LoadListCommand =
                           new MvxCommand<BuildSelectType>(type =>
                           {
                               // The list is loaded before ForceReload is set, so the flag does
                               // not affect this load. It does make later build events reload.
                               DoLoadList(type);
                               ForceReload = true;
                           }));
        }
    }

    public ICommand TargetCommand
    {
        get
        {
            return _TargetCommand ?? (_TargetCommand = 
                new MvxCommand<TargetItemType>(type =>
                {
                    // Only records the target kind; nothing in this class reads TargetType.
                    TargetType = type;
                }));
        }
    }

    //-------------------------------------------------------------------------------
    //Method - SubTab
    public ICommand NextSubTabCommand
    {
        get
        {
            return _NextSubTabCommand ?? (_NextSubTabCommand = 
                new MvxCommand(() =>
                {
                    // Moves one sub-tab forward; UpdateSubTab wraps past the last tab back to the
                    // first.
                    UpdateSubTab(+1);
                }));
        }
    }

    public ICommand PreviousSubTabCommand
    {
        get
        {
            return _PreviousSubTabCommand ?? (_PreviousSubTabCommand = 
                new MvxCommand(() =>
                {
                    UpdateSubTab(-1);
                }));
        }
    }

    /// <summary>
    /// A step of 0 reloads the current sub-tab; DoLoadList uses this for Special. With four tabs,
    /// stepping +1 from index 3 gives 4 &gt; 3 and wraps to 0, and stepping -1 from index 0 gives
    /// -1 and wraps to 3.
    /// </summary>
    private void UpdateSubTab(int step)
    {
        if(CurrentSubTabIndex + step > SubTabList.Count - 1)
        {
            CurrentSubTabIndex = 0;
        }
        else if(CurrentSubTabIndex + step < 0)
        {
            CurrentSubTabIndex = SubTabList.Count - 1;
        }
        else
        {
            CurrentSubTabIndex = CurrentSubTabIndex + step;
        }

        var type = BuildSelectType.Special;

        // Each of the four SubTabList strings maps to its own Special* type.
        switch (SubTabList[CurrentSubTabIndex])
        {
            case "Animal":
                type = BuildSelectType.SpecialAnimal;
                break;
            case "Worker":
                type = BuildSelectType.SpecialWorker;
                break;
            case "Pet":
                type = BuildSelectType.SpecialPet;
                break;
            case "Other":
                type = BuildSelectType.SpecialOther;
                break;
        }

        // This load is not forced, so returning to the tab that is already shown, with a non-empty
        // list, only re-raises SelectedType.
        DoLoadList(type);
    }

    private void DoLoadList(BuildSelectType type, bool forced = false)
    {
        // Skips the rebuild when the same category is already loaded and non-empty. Reassigning
        // SelectedType still raises PropertyChanged for bindings.
        if (SelectedType == type && !forced && List.Count > 0)
        {
            SelectedType = type;
            return;
        }

        switch (type)
        {
            case BuildSelectType.Animal:

                // Each case replaces the whole collection and raises PropertyChanged for List,
                // rather than editing the existing collection.
                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetBuildStructureStatusObjectList(structureType: "factory")
                        .Where(x => x.IsAnimalType)
                        .OrderBy(x => x.UnlockLevel)
                        .Select(x => CreateViewModel(x))
                    );

                break;
            case BuildSelectType.Resource:

                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetBuildStructureStatusObjectList("resource")
                        .OrderBy(x => x.UnlockLevel)
                        .Select(x => CreateViewModel(x))
                    );
                
                break;
            case BuildSelectType.Structure:

                // Union drops items that compare equal between the two sources, and OrderBy runs
                // after the merge, so both structure types are interleaved by unlock level.
                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetBuildStructureStatusObjectList(structureType: "factory")
                        .Where(x => !x.IsAnimalType)
                        .Union(UserDataService.GetBuildStructureStatusObjectList(structureType: "special_wine_factory"))
                        .OrderBy(x=>x.UnlockLevel)
                        .Select(x=>CreateViewModel(x))
                    );
                
                break;
            case BuildSelectType.ServingSpot:

                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetBuildStructureStatusObjectList("serving_spot")
                        .Union(UserDataService.GetBuildStructureStatusObjectList("facility"))
                        .OrderBy(x => x.UnlockLevel)
                        .Select(x => CreateViewModel(x))
                    );
                
                break;
            case BuildSelectType.Special:
            {
                // Special resolves to the current sub-tab. UpdateSubTab calls back into DoLoadList
                // with a Special* type, which sets SelectedType, so this case returns before the
                // assignment at the end.
                UpdateSubTab(0);
                return;
            }
            case BuildSelectType.Decoration:

                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetBuildStructureStatusObjectList("decoration")
                        .OrderBy(x=>x.UnlockLevel)
                        .Select(x=>CreateViewModel(x))
                    );
                
                break;
            case BuildSelectType.SpecialAnimal:

                // Takes the list returned for an empty structure type with the second argument
                // true, then keeps only factories. SpecialOther does the same with resource
                // structures.
                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetBuildStructureStatusObjectList(string.Empty, true)
                    .Where(x => x.StructureType == "factory")
                    .OrderBy(x => x.UnlockLevel)
                    .Select(x=>CreateViewModel(x)).ToList()
                    );

                break;
            case BuildSelectType.SpecialWorker:

                // Workers are kept in the order the service returns them; no unlock-level sort is
                // applied.
                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetCharacterStatusObjectList()
                        .Where(x => x.CharacterType == "worker")     //From character
                        .Select(x => CreateViewModel(x))
                );

                break;
            case BuildSelectType.SpecialPet:

                // Pet houses are sorted by unlock level, and pet characters are then appended
                // after them, so structures always come before characters on this tab.
                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetBuildStructureStatusObjectList("pet_house", true)
                        .OrderBy(x => x.UnlockLevel)
                        .Select(x => CreateViewModel(x))
                    );

                //Pet
                List.AddRange(
                    new ObservableCollection<BuildElementViewModel>(
                        UserDataService.GetCharacterStatusObjectList()
                        .Where(x => x.CharacterType == "pet")                                                           //From character
                        .Select(x => CreateViewModel(x))
                        )
                    );

                break;
            case BuildSelectType.SpecialOther:

                List = new ObservableCollection<BuildElementViewModel>(
                    UserDataService.GetBuildStructureStatusObjectList(string.Empty, true)
                    .Where(x => x.StructureType == "resource")
                    .OrderBy(x => x.UnlockLevel)
                    .Select(x=>CreateViewModel(x)).ToList()
                    );

                break;
        }

        // Set after the list is replaced, so SelectedType is stored only once the new list is in
        // place.
        SelectedType = type;
    }

    private BuildElementViewModel CreateViewModel(StructureStatusObject structureStatusObject)
    {
        var buildElementViewModel = new BuildElementViewModel();
        // Only the structure argument is passed; the overload below passes only the character one.
        buildElementViewModel.Init(structureStatusObject: structureStatusObject);

        return buildElementViewModel;
    }

    private BuildElementViewModel CreateViewModel(CharacterStatusObject characterStatusObject)
    {
        var buildElementViewModel = new BuildElementViewModel();
        buildElementViewModel.Init(characterStatusObject: characterStatusObject);

        return buildElementViewModel;
    }


    //-------------------------------------------------------------------------------
    //Method
    public void LogTutorialStatistic()
    {
        // Records the open_build_panel tutorial step with the statistics service; this class never
        // calls it.
        StatisticsService.LogTutorialComplete(0, "open_build_panel");
    }
}
