/*
 * Drives a pet's view state. When idle, the pet turns its animation on; an order opens the pet
 * order panel unless it is already serving. Entering a structure saves the position and sets the
 * action from the structure type. A pet that leaves a pet house after being served picks a random
 * free spot on an unlocked tile group and builds a treasure box there. ServeCommand completes the
 * pet's item desire and clears the serving flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using UnityEngine;
using EvdaFen.Simulation;

public class PetViewModel : UserCharacterViewModel
{

	private bool _ShowAnimation;
	public bool ShowAnimation
	{
		get { return _ShowAnimation; }
		set
		{
			_ShowAnimation = value;
			RaisePropertyChanged(() => ShowAnimation);
		}
	}

	protected override void DoPerformActionWhenIdle()
	{
		this.ShowAnimation = true;
	}

	protected override void DoPerformActionWhenOrder()
	{
		if (!isServing)
		{
			HUDViewModel.PetItemOrderPanelViewModel.Init(UserCharacterObject);
			this.HUDViewModel.SelectedItem = HUDViewModel.PetItemOrderPanelViewModel;
		}
	}


	protected override void OnEnterStructure(CharacterActionParameters parameters)
	{
		UserCharacterObject.PositionX = parameters.Position.x;
		UserCharacterObject.PositionZ = parameters.Position.z;
		UserCharacterObject.Rotation = parameters.Rotation;

		UserDataService.UpdateUserCharacterPosition(UserCharacterObject);
		var structureObject = UserDataService.GetUserStructureObject(parameters.ActionUserStructureId);

		// Structure types other than treasure_box and pet_house give an empty action string.
		string actionType = string.Empty;
		if(structureObject.StructureType == "treasure_box")
		{
			actionType = "build";
		}
		else if (structureObject.StructureType == "pet_house")
		{
			actionType = "order";
		}
		UserDataService.UpdateUserCharacterAction(UserCharacterObject, actionType, parameters.ActionUserStructureId, parameters.Spot);
	}

	protected override void DoLeaveStructure()
	{
		// The structure is looked up before the base leave logic runs, and the pet_house check
		// below uses that earlier lookup.
		var actionUserStructureObject = UserDataService.GetUserStructureObject(UserCharacterObject.ActionUserStructureId);

		base.DoLeaveStructure();

		if(actionUserStructureObject.StructureType == "pet_house" && UserCharacterObject.DesireServingSpotState == "served")
		{
			var position = GetAvailableTreasurePosition();
			// GetAvailableTreasurePosition returns Vector3.zero when it finds no candidate, so
			// zero here means the build is skipped.
			if (position == Vector3.zero)
			{
				Debug.Log("no empty space!");
			}
			else
			{
				UserDataService.BuildTreasureBox(position.x, position.z, UserCharacterObject);
			}
		}
	}

	/// <summary>
	/// Walks the unlocked tile groups in random order and tests each point of an 8 by 8 block
	/// around the group's position. A point qualifies only when all four unit cells around it are
	/// unoccupied and allowed for the grid's tile types, which gives a 2 by 2 footprint.
	/// </summary>
	public Vector3 GetAvailableTreasurePosition()
	{
		List<Vector3> availablePositions = new List<Vector3>();

		var userTileGroupObjectList = UserDataService.UserTileGroupObjectList
			.Where(x => x.IsUnlocked)
			.OrderBy(x => UserDataService.Random.Next());
		var topdowngrid = GameObject.FindObjectOfType<BasicGridController>();
		foreach (var tileGroupObject in userTileGroupObjectList)
		{
			// For a group at PositionX 10, j runs from 6 to 13, which is eight values; i does the
			// same around PositionZ.
			for (float j = tileGroupObject.PositionX - 4; j < tileGroupObject.PositionX + 4; j++)
			{
				for (float i = tileGroupObject.PositionZ - 4; i < tileGroupObject.PositionZ + 4; i++)
				{
					if (!topdowngrid.GridSystem.IsOccupied(new Vector3(j - 0.5f, 0, i - 0.5f), new Vector3(1, 0, 1)) &&
							!topdowngrid.GridSystem.IsOccupied(new Vector3(j - 0.5f, 0, i + 0.5f), new Vector3(1, 0, 1)) &&
							!topdowngrid.GridSystem.IsOccupied(new Vector3(j + 0.5f, 0, i - 0.5f), new Vector3(1, 0, 1)) &&
							!topdowngrid.GridSystem.IsOccupied(new Vector3(j + 0.5f, 0, i + 0.5f), new Vector3(1, 0, 1)) &&
							topdowngrid.GridSystem.CanOccupy(new Vector3(j - 0.5f, 0, i - 0.5f), new Vector3(1, 0, 1), topdowngrid.TileTypes) &&
							topdowngrid.GridSystem.CanOccupy(new Vector3(j - 0.5f, 0, i + 0.5f), new Vector3(1, 0, 1), topdowngrid.TileTypes) &&
							topdowngrid.GridSystem.CanOccupy(new Vector3(j + 0.5f, 0, i - 0.5f), new Vector3(1, 0, 1), topdowngrid.TileTypes) &&
							topdowngrid.GridSystem.CanOccupy(new Vector3(j + 0.5f, 0, i + 0.5f), new Vector3(1, 0, 1), topdowngrid.TileTypes))
					{
						availablePositions.Add(new Vector3(j, 0, i));

						// randomly choose 10 positions
						if(availablePositions.Count >= 10)
						{
							// Once ten candidates are gathered the scan stops and one of them is
							// picked at random, so any remaining groups are not checked.
							return availablePositions.OrderBy(x => UserDataService.Random.Next()).First();
						}
					}
				}
			}
		}

		// With fewer than ten candidates one is picked at random; an empty list gives
		// FirstOrDefault's Vector3.zero.
		return availablePositions.OrderBy(x => UserDataService.Random.Next()).FirstOrDefault();
	}

	private ICommand _ServeCommand;
	public ICommand ServeCommand
	{
		get
		{
			return _ServeCommand ?? (_ServeCommand = new MvxCommand(DoServe));
		}
	}

	private void DoServe()
	{
		UserDataService.CompletePetItemDesire(UserCharacterObject);
		isServing = false;
	}
}
