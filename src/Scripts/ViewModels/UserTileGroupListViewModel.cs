/*
 * Keeps an observable list of tile-group view models built from the service's tile group list,
 * ordered with locked groups ahead of unlocked ones. Init builds the list, weak-subscribes to
 * tile-group unlock events and subscribes to the select message. Both are forwarded to the child
 * view model with the matching TileGroupId. When the view reports the list is complete, the
 * visible StartViewModel gets LoadedTileGroup set.
 */
using System.Linq;
using System.Collections.ObjectModel;
using BrineTor.Models;
using BrineTor.Services;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;

public class UserTileGroupListViewModel : BaseViewModel
{
    public UserTileGroupListViewModel()
    {
    }

    #region Current
    private TileGroupViewModel _Current;
    public TileGroupViewModel Current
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
                (_SelectionChangedCommand = new MvxCommand<TileGroupViewModel>((item) =>
                {
                    // Selecting a tile group only writes its id and the service's adjacency result
                    // to the Unity console.
                    UnityEngine.Debug.Log("TileGroupId = " + item.UserTileGroupObject.TileGroupId);
                    UnityEngine.Debug.Log("HasAdjacentTileGroup = " + UserDataService.HasAdjacentTileGroup(item.UserTileGroupObject));
                }));
        }
    }
    #endregion

    #region List
    private ObservableCollection<TileGroupViewModel> _List;
    public ObservableCollection<TileGroupViewModel> List
    {
        get { return _List; }
        set
        {
            _List = value;
            RaisePropertyChanged(() => List);
        }
    }
    #endregion

    private TileGroupViewModel CreateViewModel(UserTileGroupObject userTileGroupObject)
    {
        TileGroupViewModel viewModel = new TileGroupViewModel();
        viewModel.Init(userTileGroupObject);
        return viewModel;
    }

    #region Event
    public void Init()
    {
        // Assigns the backing field directly, so no PropertyChanged is raised for List. OrderBy on
        // the bool puts false before true, so locked groups come first, and as a stable sort it
        // keeps the service order within each group. The order is fixed here, so a later unlock
        // does not move a group.
        _List = new ObservableCollection<TileGroupViewModel>(UserDataService.UserTileGroupObjectList
            .Select(x => CreateViewModel(x))
            .OrderBy(x => x.UserTileGroupObject.IsUnlocked));

        AddDisposable(UserDataService.UserTileGroupUnlocked.WeakSubscribe(OnUserTileGroupUnlocked));

        //Message
        Subscribe<SelectTileGroupMessage>(OnSelectTileGroupMessage);
    }

    /// <summary>
    /// Matched by TileGroupId. Unlike the structure list, there is no null check on
    /// UserTileGroupObject, and an id not in the list is ignored.
    /// </summary>
    private void OnUserTileGroupUnlocked(System.Object sender, UserTileGroupUnlockedEventArgs e)
    {
        var viewModel = List.FirstOrDefault(x => x.UserTileGroupObject.TileGroupId == e.TileGroupId);
        if (viewModel != null)
            viewModel.OnUserTileGroupUnlocked(sender, e);
    }

    private void OnSelectTileGroupMessage(SelectTileGroupMessage message)
    {
        // The message carries only an id. The matching child view model handles the selection
        // itself.
        var viewModel = List.FirstOrDefault(x => x.UserTileGroupObject.TileGroupId == message.TileGroupId);
        if (viewModel != null)
            viewModel.OnSelectTileGroupMessage();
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
    /// Uses the same exact-type check as the structure list, but sets LoadedTileGroup instead.
    /// Nothing happens when another view model is visible.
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
            startViewModel.LoadedTileGroup = true;
        }
    }
    #endregion
}
