/*
 * View model for one vehicle. Init stores the vehicle and, only when its required structure is a
 * fetcher, also loads that fetcher's state, which CanPerformAction then reads. The spawn command
 * first advances the bus tutorials and then spawns guests. The perform command opens the train
 * fetcher panel for trains.
 */
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen.Simulation;
using BrineTor.Models;
using UnityEngine;

public class UserVehicleViewModel : BaseViewModel
{
	private ICommand _SpawnCharacterCommand;

	private ICommand _PerformActionCommand;

	public bool CanPerformAction
	{
		get
		{
			// With no fetcher loaded this stays true; a fetcher that is sent or whose reward was
			// collected blocks the action.
			if (UserFetcherObject != null && (UserFetcherObject.State == "sent" || UserFetcherObject.State == "reward_collected"))
			{
				return false;
			}
			return true;
		}
	}

	public UserVehicleObject UserVehicleObject { get; set; }

	public bool Animate { get; set; }

	public UserFetcherObject UserFetcherObject { get; set; }

	public virtual void Init(UserVehicleObject userVehicleObject, bool animate)
	{
		UserVehicleObject = userVehicleObject;
		Animate = animate;
		UserStructureObject userStructureObjectByStructureId = UserDataService.GetUserStructureObjectByStructureId(userVehicleObject.RequireStructureId);
		// The fetcher lookup happens only when a structure is found and its type is fetcher;
		// otherwise UserFetcherObject stays null.
		if (userStructureObjectByStructureId != null && userStructureObjectByStructureId.StructureType == "fetcher")
		{
			UserFetcherObject = UserDataService.GetUserFetcherObjectByStructureId(userVehicleObject.RequireStructureId);
		}
	}

	public ICommand SpawnCharacterCommand
	{
		get
		{
			return _SpawnCharacterCommand ?? (_SpawnCharacterCommand = new MvxCommand(DoSpawnCharacter));
		}
	}

	private void DoSpawnCharacter()
	{
		// While the first bus tutorial is unfinished, a tap only completes it and checks for the
		// next tutorial, and no guest spawns.
		if (!UserDataService.IsTutorialFinished("SpawnInitBus1"))
		{
			CameraController.Instance.Target = null;
			UserDataService.FinishTutorial("SpawnInitBus1");
			UserDataService.CheckStartTutorial();
		}
		else
		{
			// Once the guest bus tutorial has started, the camera is released and made movable
			// before it is finished; the guest spawn below runs either way.
			if (UserDataService.IsTutorialStarted("SpawnGuestBus1"))
			{
				CameraController.Instance.Target = null;
				CameraController.Instance.MoveArea.enabled = true;
				UserDataService.FinishTutorial("SpawnGuestBus1");
				UserDataService.CheckStartTutorial();
			}
			UserDataService.VehicleSpawnGuest(UserVehicleObject);
		}
	}

	public ICommand PerformActionCommand
	{
		get
		{
			return _PerformActionCommand ?? (_PerformActionCommand = new MvxCommand(DoPerformAction));
		}
	}

	private void DoPerformAction()
	{
		// Only trains respond, by making the train fetcher panel the HUD selection.
		if (UserVehicleObject.VehicleType == "train")
		{
			HUDViewModel.SelectedItem = HUDViewModel.TrainFetcherPanelViewModel;
		}
	}
}
