/*
 * Drives a guest's view state. When idle, the guest shows its structure desire; an order opens the
 * guest order panel unless the guest is already being served. Entering a structure hides the
 * desire, saves the position and sets a new action from the structure type. Leaving a rejected
 * serving spot sends the guest away; other exits return it to idle and clear isServing.
 * ServeCommand collects the desire reward and moves the serve tutorial on.
 */
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;

public class GuestViewModel : UserCharacterViewModel
{
	private bool _ShowStructureDesire;
	public bool ShowStructureDesire
	{
		get { return _ShowStructureDesire; }
		set
		{
			_ShowStructureDesire = value;
			RaisePropertyChanged(() => ShowStructureDesire);
		}
	}

	protected override void DoPerformActionWhenIdle()
	{
		if (!ShowStructureDesire)
		{
			ShowStructureDesire = true;
		}
	}

	protected override void DoPerformActionWhenOrder()
	{
		if (!isServing)
		{
			HUDViewModel.GuestItemOrderPanelViewModel.Init(UserCharacterObject);
			HUDViewModel.SelectedItem = HUDViewModel.GuestItemOrderPanelViewModel;
		}
	}

	protected override void OnEnterStructure(CharacterActionParameters parameters)
	{
		ShowStructureDesire = false;
		UserCharacterObject.PositionX = parameters.Position.x;
		UserCharacterObject.PositionZ = parameters.Position.z;
		UserCharacterObject.Rotation = parameters.Rotation;
		UserDataService.UpdateUserCharacterPosition(UserCharacterObject);

		var structureObject = UserDataService.GetUserStructureObject(parameters.ActionUserStructureId);
		// Any structure type other than facility or serving_spot leaves the action as an empty
		// string.
		string actionType = string.Empty;
		if (structureObject.StructureType == "facility")
		{
			actionType = "serve";
		}
		else if (structureObject.StructureType == "serving_spot")
		{
			actionType = "order";
		}
		UserDataService.UpdateUserCharacterAction(UserCharacterObject, actionType, parameters.ActionUserStructureId, parameters.Spot);

		// Finishing BusArrived1 also finishes PanToServingSpot1, so a guest entering during the
		// bus tutorial closes both steps before the next tutorial check.
		if (UserDataService.IsTutorialStarted("BusArrived1"))
		{
			UserDataService.FinishTutorial("BusArrived1");
			UserDataService.FinishTutorial("PanToServingSpot1");
			UserDataService.CheckStartTutorial();
		}
		else if (UserDataService.IsTutorialStarted("PanToServingSpot1"))
		{
			UserDataService.FinishTutorial("PanToServingSpot1");
			UserDataService.CheckStartTutorial();
		}
	}

	protected override void DoLeaveStructure()
	{
		var actionUserStructureObject = UserDataService.GetUserStructureObject(UserCharacterObject.ActionUserStructureId);
		// Only a rejected desire at a serving spot makes the guest leave, and isServing is left
		// untouched in that branch.
		if (actionUserStructureObject.StructureType == "serving_spot" && UserCharacterObject.DesireServingSpotState == "rejected")
		{
			UserDataService.UpdateUserCharacterAction(UserCharacterObject, "leave");
		}
		else
		{
			UserDataService.UpdateUserCharacterAction(UserCharacterObject, "idle");
			this.isServing = false;
		}
	}

	private ICommand _ServeCommand;
	public ICommand ServeCommand
	{
		get
		{
			// Created on first access and cached, so every binding gets the same command instance.
			return _ServeCommand ?? (_ServeCommand = new MvxCommand(DoServe));
		}
	}

	private void DoServe()
	{
		UserDataService.CollectGuestItemDesireReward(UserCharacterObject);

		if (UserDataService.IsTutorialStarted("Serve1"))
		{
			UserDataService.FinishTutorial("Serve1");
			UserDataService.CheckStartTutorial("GuestServed1");
		}
	}
}
