/*
 * Keeps an observable list of vehicle view models in step with spawn events and remove messages.
 * Init must run first, since it creates the list and subscribes both handlers. Spawns are ignored
 * when an entry with the same VehicleId already exists. Removals match on VehicleType and drop the
 * first match.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;

public class UserVehicleListViewModel : BaseViewModel
{
	private UserVehicleViewModel _Current;

	private ICommand _SelectionChangedCommand;

	private ObservableCollection<UserVehicleViewModel> _List;

	public UserVehicleViewModel Current
	{
		get
		{
			return _Current;
		}
		set
		{
			_Current = value;
			RaisePropertyChanged(() => Current);
		}
	}

	public ICommand SelectionChangedCommand
	{
		get
		{
			// Selecting an item only writes it to the Unity log.
			return _SelectionChangedCommand ?? (_SelectionChangedCommand = new MvxCommand<UserVehicleViewModel>(delegate(UserVehicleViewModel item)
			{
				Debug.Log(item);
			}));
		}
	}

	public ObservableCollection<UserVehicleViewModel> List
	{
		get
		{
			return _List;
		}
		set
		{
			_List = value;
			RaisePropertyChanged(() => List);
		}
	}

	public void Init()
	{
		List = new ObservableCollection<UserVehicleViewModel>();
		// The disposable subscription is handed to AddDisposable, which ties its lifetime to this
		// view model.
		AddDisposable(UserDataService.VehicleSpawned.WeakSubscribe(OnVehicleSpawned));
		Subscribe<RemoveVehicleMessage>(OnRemoveVehicleMessage);
	}

	protected UserVehicleViewModel CreateViewModel(UserVehicleObject userVehicleObject, bool animate)
	{
		UserVehicleViewModel userVehicleViewModel = new UserVehicleViewModel();
		userVehicleViewModel.Init(userVehicleObject, animate);
		return userVehicleViewModel;
	}

	private void OnVehicleSpawned(object sender, VehicleSpawnedEventArgs e)
	{
		if (List.FirstOrDefault((UserVehicleViewModel x) => x.UserVehicleObject.VehicleId == e.UserVehicleObject.VehicleId) == null)
		{
			List.Add(CreateViewModel(e.UserVehicleObject, e.Animate));
		}
	}

	private void OnRemoveVehicleMessage(RemoveVehicleMessage message)
	{
		// Matches by type rather than id; if no entry has that type, First throws
		// InvalidOperationException.
		List.Remove(List.First((UserVehicleViewModel x) => x.UserVehicleObject.VehicleType == message.UserVehicleObject.VehicleType));
	}
}
