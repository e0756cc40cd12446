/*
 * Keeps an observable list of per-structure view models that mirrors the service's visible
 * structure list. It builds the matching subclass for each StructureType. Init builds the list
 * from the current collection, then weak-subscribes to that collection's changes, to several
 * service events and to the highlight message. Collection adds and removes are applied to List on
 * the main thread. Each service event is routed to the single child view model with the matching
 * structure id, and sometimes the matching type, which handles it itself. When the view reports
 * the list is complete, the visible StartViewModel is told that structures have loaded.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;

public class UserStructureListViewModel : BaseViewModel
{
    public UserStructureListViewModel()
    {
    }

    #region Current
    private UserStructureViewModel _Current;
    public UserStructureViewModel Current
    {
        get { return _Current; }
        set
        {
            _Current = value;
            RaisePropertyChanged(() => Current);
        }
    }
    #endregion

    #region SelectionChangedCommand
    private IMvxCommand _SelectionChangedCommand;
    public System.Windows.Input.ICommand SelectionChangedCommand
    {
        get
        {
            return _SelectionChangedCommand ??
                (_SelectionChangedCommand = new MvxCommand<UserStructureViewModel>((item) =>
                {

                }));
        }
    }
    #endregion

    #region List
    private ObservableCollection<UserStructureViewModel> _List;
    public ObservableCollection<UserStructureViewModel> List
    {
        get { return _List; }
        set
        {
            _List = value;
            RaisePropertyChanged(() => List);
        }
    }
    #endregion

    #region Event
    /// <summary>
    /// Must run before any handler fires, because every handler dereferences List, which stays null
    /// until here. The tokens returned by WeakSubscribe are passed to AddDisposable, and the
    /// highlight message is subscribed through the base class.
    /// </summary>
    public void Init()
    {
        var userStructureObjectList = UserDataService.VisibleUserStructureObjectList;
        // The list is built in the source collection's order, so later Add events can insert at
        // the source's NewStartingIndex and keep both lists aligned.
        List = new ObservableCollection<UserStructureViewModel>(userStructureObjectList.Select(x => CreateViewModel(x)));

        AddDisposable(userStructureObjectList.WeakSubscribe(OnUserStructureCollectionChanged));
        AddDisposable(UserDataService.UserStructureActionFinished.WeakSubscribe(OnUserStructureActionFinished));
        AddDisposable(UserDataService.UserStructureCurrencySpent.WeakSubscribe(OnUserStructureCurrencySpent));
        AddDisposable(UserDataService.UserFactoryItemUpdated.WeakSubscribe(OnUserFactoryItemUpdated));
        AddDisposable(UserDataService.UserAdventureUpdated.WeakSubscribe(OnAdventureItemUpdated));
        AddDisposable(UserDataService.AchievementUpdated.WeakSubscribe(OnAchievementItemUpdated));
        AddDisposable(UserDataService.UserWineItemUpdated.WeakSubscribe(OnUserWineItemUpdated));
        AddDisposable(UserDataService.FacilityEventUpdated.WeakSubscribe(OnFacilityEventUpdated));

        //Message
        Subscribe<HighlightStructureMessage>(OnHighlightStructureMessage);
    }
    /// <summary>
    /// Picks a view model subclass from the structure's StructureType string and initializes it
    /// with the structure before returning it. A type missing from the switch throws
    /// NotImplementedException with the type in its message. That also stops Init or the Add
    /// handler partway through.
    /// </summary>
    protected UserStructureViewModel CreateViewModel(UserStructureObject userStructureObject)
    {
        UserStructureViewModel viewModel;
        switch (userStructureObject.StructureType)
        {
            case "house":
                viewModel = new HouseViewModel();
                break;
            case "storage":
                viewModel = new StorageViewModel();
                break;
            case "special_wine_storage":
                viewModel = new SpecialWineStorageViewModel();
                break;
            case "resource":
                viewModel = new ResourceViewModel();
                break;
            case "factory":
                viewModel = new FactoryViewModel();
                break;
            case "special_wine_factory":
                viewModel = new SpecialWineFactoryViewModel();
                break;
            case "serving_spot":
                viewModel = new ServingSpotViewModel();
                break;
            case "facility":
                viewModel = new FacilityViewModel();
                break;
            case "decoration":
                viewModel = new DecorationViewModel();
                break;
            case "obstacle":
                viewModel = new ObstacleViewModel();
                break;
            case "order_board":
                viewModel = new OrderBoardViewModel();
                break;
            case "fetcher":
                viewModel = new FetcherViewModel();
                break;
            case "pet_house":
                viewModel = new PetHouseViewModel();
                break;
            case "adventure":
                viewModel = new AdventureViewModel();
                break;
            case "vehicle_stop":
                viewModel = new VehicleStopViewModel();
                break;
            case "special_wine_table":
                viewModel = new SpecialWineTableViewModel();
                break;
            case "treasure_box":
                viewModel = new TreasureBoxViewModel();
                break;
            default:
                throw new System.NotImplementedException(userStructureObject.StructureType + " not implemented");
        }
        viewModel.Init(userStructureObject);
        return viewModel;
    }

    /// <summary>
    /// Collection changes are replayed inside InvokeOnMainThread, so List is only mutated on the
    /// main thread. Add inserts each new item at NewStartingIndex + i. For example, two structures
    /// added at index 3 become view models at positions 3 and 4. Remove looks up each view model by
    /// reference to the removed structure object. Replace, Move and Reset fall to default and are
    /// ignored.
    /// </summary>
    protected void OnUserStructureCollectionChanged(System.Object sender, NotifyCollectionChangedEventArgs e)
    {
        InvokeOnMainThread(() =>
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        var userStructureObject = e.NewItems[i] as UserStructureObject;
                        var viewModel = CreateViewModel(userStructureObject);
                        List.Insert(e.NewStartingIndex + i, viewModel);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (var i = 0; i < e.OldItems.Count; i++)
                    {
                        var userStructureObject = e.OldItems[i] as UserStructureObject;

                        // First throws InvalidOperationException if no listed view model wraps
                        // this exact object.
                        var removeItemVM = List.First(x => x.UserStructureObject == userStructureObject);
                        List.Remove(removeItemVM);
                    }
                    break;
                default:
                    break;
            }
        });
    }

    /// <summary>
    /// Forwards to the first view model whose structure id matches, skipping view models with no
    /// structure object. An id not in the list is ignored. This handler and the ones below call
    /// into List directly, without InvokeOnMainThread.
    /// </summary>
    private void OnUserStructureActionFinished(System.Object sender, UserStructureActionFinishedEventArgs e)
    {
        var viewModel = List.FirstOrDefault(x => x.UserStructureObject != null && x.UserStructureObject.UserStructureId == e.UserStructureId);
        if (viewModel != null)
            viewModel.OnUserStructureActionFinished(sender, e);
    }

    private void OnUserStructureCurrencySpent(System.Object sender, UserStructureCurrencySpentEventArgs e)
    {
        var viewModel = List.FirstOrDefault(x => x.UserStructureObject != null && x.UserStructureObject.UserStructureId == e.UserStructureId);
        if (viewModel != null)
            viewModel.OnUserStructureCurrencySpent(sender, e);
    }

    public void OnAdventureItemUpdated(System.Object sender, AdventureItemUpdatedEventArgs e)
    {
        // The type test means only an AdventureViewModel with that id is notified, even if another
        // view model shares the id.
        var viewModel = List.FirstOrDefault(x => x is AdventureViewModel && x.UserStructureObject != null && x.UserStructureObject.UserStructureId == e.UserStructureObject.UserStructureId);
        if (viewModel != null)
            (viewModel as AdventureViewModel).OnAdventureItemUpdated(sender, e);
    }

    public void OnUserFactoryItemUpdated(System.Object sender, UserFactoryItemUpdatedEventArgs e)
    {
        // Only a FactoryViewModel receives factory item updates. A SpecialWineFactoryViewModel
        // gets this event only if it is itself a FactoryViewModel.
        var viewModel = List.FirstOrDefault(x => x is FactoryViewModel && x.UserStructureObject != null && x.UserStructureObject.UserStructureId == e.UserStructureId);
        if (viewModel != null)
            (viewModel as FactoryViewModel).OnUserFactoryItemUpdated(sender, e);
    }

    public void OnAchievementItemUpdated(System.Object sender, AchievementUpdatedEventArgs e)
    {
        //AchievementData更新
        var viewModel = List.FirstOrDefault(x => x is HouseViewModel);
        if (viewModel != null)
            (viewModel as HouseViewModel).OnAchievementUpdated(sender, e);
    }

    public void OnUserWineItemUpdated(System.Object sender, UserWineItemUpdatedEventArgs e)
    {
        //UserWineItemObject更新
        var viewModel = List.FirstOrDefault(x => x is SpecialWineFactoryViewModel && x.UserStructureObject != null && x.UserStructureObject.UserStructureId == e.UserStructureId);
        if (viewModel != null)
            (viewModel as SpecialWineFactoryViewModel).OnUserWineItemUpdated(sender, e);
    }

    public void OnHighlightStructureMessage(HighlightStructureMessage message)
    {
        // The highlight message is matched by structure id alone, with no type test.
        var viewModel = List.FirstOrDefault(x => x.UserStructureObject != null && x.UserStructureObject.UserStructureId == message.UserStructureId);
        if (viewModel != null)
            viewModel.OnHighlightStructureMessage(message);
    }

    public void OnFacilityEventUpdated(System.Object sender, FacilityEventUpdatedEventArgs e)
    {
        // Matched by type and by the id of the structure object carried in the event, not by a
        // bare id field.
        var viewModel = List.FirstOrDefault(x => x is FacilityViewModel && x.UserStructureObject != null && x.UserStructureObject.UserStructureId == e.UserStructureObject.UserStructureId);
        if (viewModel != null)
            (viewModel as FacilityViewModel).OnFacilityEventUpdated(sender, e);
    }
    #endregion

    #region OnListCompletedCommand
    private IMvxCommand _OnListCompletedCommand;
    public System.Windows.Input.ICommand OnListCompletedCommand
    {
        get
        {
            return _OnListCompletedCommand ??
                (_OnListCompletedCommand = new MvxCommand(DoOnListCompleted));
        }
    }

    /// <summary>
    /// Uses an exact type comparison, so only a visible view model whose runtime type is
    /// StartViewModel gets LoadedStructure set. Any other visible view model leaves the call doing
    /// nothing.
    /// </summary>
    public void DoOnListCompleted()
    {
        StartViewModel startViewModel = null;
        var currentHostViewModel = GetVisibleViewModel();
        if (currentHostViewModel.GetType().Equals(typeof(StartViewModel)))
        {
            startViewModel = currentHostViewModel as StartViewModel;
        }

        if (startViewModel != null)
        {
            startViewModel.LoadedStructure = true;
        }
    }
    #endregion
}
