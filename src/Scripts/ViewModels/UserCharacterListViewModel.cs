/*
 * Keeps an observable list of character view models that mirrors the user data service's character
 * collection and passes service events on to the matching entries. Init builds the list and then
 * weakly subscribes to the action-finished, collection-change, item-quantity and wine-item events,
 * handing each subscription to AddDisposable; it also subscribes to the serve-character message.
 * Collection changes are applied on the main thread, and CreateViewModel picks the concrete
 * subclass from the character type string. When the bound list finishes loading, the visible start
 * screen is told that characters have loaded.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Windows.Input;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using BrineTor.Services;
using BrineTor.Messages;

public class UserCharacterListViewModel : BaseViewModel
{
    public UserCharacterListViewModel() : base()
    {
    }

    private UserCharacterViewModel _Current;
    public UserCharacterViewModel Current {
        get { return _Current; }
        set { _Current = value; RaisePropertyChanged(() => Current); }
    }

    #region SelectionChangedCommand

    private ICommand _SelectionChangedCommand;

    public ICommand SelectionChangedCommand
    {
        get
        {
            // The command is created on first access and cached, and it only logs the selected
            // item.
            return _SelectionChangedCommand ?? (_SelectionChangedCommand = new MvxCommand<UserStructureViewModel>(item =>
            {
                UnityEngine.Debug.Log(item);
            }));
        }
    }

    #endregion

    private ObservableCollection<UserCharacterViewModel> _List;
    public ObservableCollection<UserCharacterViewModel> List {
        get { return _List; }
        set { _List = value; RaisePropertyChanged(() => List); }
    }

    public void Init()
    {
        // This one collection object is both the source of the initial snapshot and the target of
        // the collection-change subscription.
        var list = UserDataService.UserCharacterObjectList;
        List = new ObservableCollection<UserCharacterViewModel>(list.Select(x => CreateViewModel(x)));

        AddDisposable(UserDataService.UserCharacterActionFinished.WeakSubscribe(OnUserCharacterActionFinished));
        AddDisposable(list.WeakSubscribe(OnUserCharacterCollectionChanged));
        AddDisposable(UserDataService.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
        AddDisposable(UserDataService.UserWineItemUpdated.WeakSubscribe(OnUserWineItemUpdated));
        Subscribe<ServeCharacterMessage>(OnServeCharacterMessage);
    }

    protected UserCharacterViewModel CreateViewModel(UserCharacterObject userCharacterObject)
    {
        UserCharacterViewModel vm;
        // An unknown type string throws NotImplementedException, so every character in the service
        // list must use one of these six types. For example, a "pet" entry becomes a PetViewModel
        // that is initialised with its object.
        switch (userCharacterObject.CharacterType)
        {
            case "guest": vm = new GuestViewModel(); break;
            case "unique_guest": vm = new UniqueGuestViewModel(); break;
            case "special_wine_dealer": vm = new SpecialWineDealerViewModel(); break;
            case "other_character": vm = new OtherCharacterViewModel(); break;
            case "pet": vm = new PetViewModel(); break;
            case "worker": vm = new WorkerViewModel(); break;
            default: throw new System.NotImplementedException(userCharacterObject.CharacterType + " not implemented");
        }
        vm.Init(userCharacterObject);
        return vm;
    }

    protected void OnUserCharacterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        this.InvokeOnMainThread(() =>
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first new or old item is handled, so a change that adds or removes
                // several characters at once updates just one entry.
                var userCharacterObject = (UserCharacterObject)e.NewItems[0];
                var vm = CreateViewModel(userCharacterObject);
                List.Add(vm);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var userCharacterObject = (UserCharacterObject)e.OldItems[0];
                // Removal matches the model object by reference. If nothing matches, Remove
                // receives null and nothing is removed.
                var vm = List.FirstOrDefault(x => x.UserCharacterObject == userCharacterObject);
                List.Remove(vm);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // A replace rebuilds every view model from the current service list and assigns a
                // new collection, which raises a property change for List.
                List.Clear();

                var newList = UserDataService.UserCharacterObjectList;
                List = new ObservableCollection<UserCharacterViewModel>(newList.Select(x => CreateViewModel(x)));
            }
        });
    }

    void OnUserCharacterActionFinished(object sender, UserCharacterActionFinishedEventArgs e)
    {
        // Entries are matched by character id, and entries without a model object are skipped.
        // Events for unknown ids are ignored.
        var vm = List.FirstOrDefault(x => x.UserCharacterObject != null && x.UserCharacterObject.UserCharacterId == e.UserCharacterId);
        if (vm != null)
        {
            vm.OnUserCharacterActionFinished(sender, e);
        }
    }

    void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
    {
        // Only plain "guest" entries get quantity updates, so unique guests and other types do not
        // recompute their desired-item flag here.
        foreach (var vm in List.Where(x => x.UserCharacterObject.CharacterType == "guest"))
        {
            vm.OnUserItemQuantityChanged(sender, e);
        }
    }

    void OnUserWineItemUpdated(object sender, UserWineItemUpdatedEventArgs e)
    {
        foreach (var vm in List.Where(x => x.UserCharacterObject.CharacterType == "special_wine_dealer"))
        {
            (vm as SpecialWineDealerViewModel).OnUserWineItemUpdated(sender, e);
        }
    }

    void OnServeCharacterMessage(ServeCharacterMessage message)
    {
        // Only the first entry with the message's character id shows the served icon.
        var vm = List.FirstOrDefault(x => x.UserCharacterObject.UserCharacterId == message.UserCharacterId);
        if (vm != null)
        {
            vm.OnServeCharacterMessage(message.IconName);
        }
    }

    private ICommand _OnListCompletedCommand;
    public ICommand OnListCompletedCommand
    {
        get
        {
            return _OnListCompletedCommand ?? (_OnListCompletedCommand = new MvxCommand(DoOnListCompleted));
        }
    }

    public void DoOnListCompleted()
    {
        StartViewModel startViewModel = null;

        var visibleViewModel = GetVisibleViewModel();
        // The exact type is compared, so a subclass of StartViewModel would not be flagged.
        if (visibleViewModel.GetType().Equals(typeof(StartViewModel)))
        {
            startViewModel = visibleViewModel as StartViewModel;
        }

        if (startViewModel != null)
        {
            startViewModel.LoadedCharacter = true;
        }
    }
}
