/*
 * Counts the adventure slots of one user structure that hold a reward item, so a view can show how
 * many rewards are waiting. The count is refreshed on Init and on each adventure item update event
 * that reaches OnAdventureItemUpdated. Running the structure's action while it is adventuring, or
 * while idle and not waiting on a worker, opens the HUD adventure panel for that structure.
 */
using System;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;  
using EvdaFen.Simulation;
using UnityEngine;
using Time=UnityEngine.Time;

public class AdventureViewModel : UserStructureViewModel
{
	private int _UserAdventureItemCount;
	public int UserAdventureItemCount
	{
		get { return _UserAdventureItemCount; }
		set
		{
			_UserAdventureItemCount = value;
			RaisePropertyChanged(() => UserAdventureItemCount);
		}
	}

	public override void Init(UserStructureObject userStructureObject)
	{
		base.Init(userStructureObject);
		// 開始就查查有沒有冒險項目
		UpdateAdventureItem();
	}

	public void UpdateAdventureItem()
	{
		var userAdventureSlotObjectList = UserDataService.GetUserAdventureSlotObjectList(UserStructureObject);
		if (userAdventureSlotObjectList == null) return;
		// 冒險期間不開冒險紐
		if (UserStructureObject.ActionType == "adventure") return;

		var adventureItemVMs = userAdventureSlotObjectList.Where(x => x.RewardItemObject != null);
		UserAdventureItemCount =  adventureItemVMs.Count();
	}
	
	public void OnAdventureItemUpdated(object sender, AdventureItemUpdatedEventArgs e)
	{
		UpdateAdventureItem();
	}

	protected override void DoPerformActionWhenAdventure()
	{
		HUDViewModel.AdventurePanelViewModel.Init(UserStructureObject);
		HUDViewModel.SelectedItem = HUDViewModel.AdventurePanelViewModel;
	}

	protected override void DoPerformActionWhenIdle()
	{
		if (!UserStructureObject.IsWaitingWorker)
		{
			HUDViewModel.AdventurePanelViewModel.Init(UserStructureObject);
			HUDViewModel.SelectedItem = HUDViewModel.AdventurePanelViewModel;
		}
	}
}
