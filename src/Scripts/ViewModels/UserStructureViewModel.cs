/*
 * Per-structure view model that wraps one UserStructureObject, which Init sets and which nearly
 * every member then reads. Its computed flags decide whether a structure highlights, shows
 * progress or a popover, and whether a tap acts directly. DoPerformAction dispatches on the
 * ActionType string to virtual hooks that subclasses override. Lazily cached commands pass build,
 * repair, move, rush and similar requests to UserDataService and report failures to HUDViewModel.
 * Event handlers fill the effect properties for earn and spend animations, and equality compares
 * structure ids.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;

public abstract class UserStructureViewModel : BaseViewModel
{
	private bool _IsIntersect;

	private bool _Selected;

	private bool _Highlighted;

	private bool _CanBuild;

	private bool _BuildAndRush;

	private string _EffectPopUpText;

	private string _EffectType;

	private int _EarnEffectAmount;

	private int _SpendEffectAmount;

	private bool _IsFinishRepair;

	private ICommand _ButtonClickCommand;

	private ICommand _RemovePreBuildCommand;

	private ICommand _CheckCanBuildCommand;

	private ICommand _BuildCommand;

	private ICommand _RepairCommand;

	private ICommand _FreeSpotCommand;

	private ICommand _MoveCommand;

	private ICommand _RushCommand;

	private ICommand _PerformActionCommand;

	/// <summary>
	/// Assigned by Init; the derived properties, the commands and GetHashCode all dereference it,
	/// so using them before Init throws NullReferenceException.
	/// </summary>
	public UserStructureObject UserStructureObject { get; set; }

	public bool IsIntersect
	{
		get
		{
			return _IsIntersect;
		}
		set
		{
			_IsIntersect = value;
			RaisePropertyChanged(() => IsIntersect);
		}
	}

	public bool Selected
	{
		get
		{
			return _Selected;
		}
		set
		{
			_Selected = value;
			RaisePropertyChanged(() => Selected);
		}
	}

	public bool Highlighted
	{
		get
		{
			return _Highlighted;
		}
		set
		{
			_Highlighted = value;
			RaisePropertyChanged(() => Highlighted);
		}
	}

	public bool CanBuild
	{
		get
		{
			return _CanBuild;
		}
		set
		{
			_CanBuild = value;
			RaisePropertyChanged(() => CanBuild);
		}
	}

	public bool BuildAndRush
	{
		get
		{
			return _BuildAndRush;
		}
		set
		{
			_BuildAndRush = value;
			RaisePropertyChanged(() => BuildAndRush);
		}
	}

	/// <summary>
	/// Returns false for search, remove and locked actions, for a treasure_box being built, and for
	/// idle structures of the listed working types; anything else, such as an idle obstacle,
	/// returns true.
	/// </summary>
	public bool ShouldHighlightItem
	{
		get
		{
			if (UserStructureObject.ActionType == "search" || UserStructureObject.ActionType == "remove" || UserStructureObject.ActionType == "locked")
			{
				return false;
			}
			if (UserStructureObject.ActionType == "build" && UserStructureObject.StructureType == "treasure_box")
			{
				return false;
			}
			if (UserStructureObject.ActionType == "idle" && (UserStructureObject.StructureType == "resource" || UserStructureObject.StructureType == "facility" || UserStructureObject.StructureType == "factory" || UserStructureObject.StructureType == "special_wine_factory" || UserStructureObject.StructureType == "adventure" || UserStructureObject.StructureType == "fetcher" || UserStructureObject.StructureType == "pet_house" || UserStructureObject.StructureType == "storage" || UserStructureObject.StructureType == "special_wine_storage" || UserStructureObject.StructureType == "special_wine_table" || UserStructureObject.StructureType == "order_board"))
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// The order of checks matters: a special_wine_table in cooldown returns true before the
	/// progress check could block it. For example, a build with RemainActionTime 30 shows progress
	/// with time left and returns false. A broken structure that needs the popover, with no worker
	/// assigned or awaited, also returns false.
	/// </summary>
	public bool CanPerformAction
	{
		get
		{
			if (UserStructureObject.ActionType == "cooldown" && UserStructureObject.StructureType == "special_wine_table")
			{
				return true;
			}
			if (ShowActionProgress && UserStructureObject.RemainActionTime > 0)
			{
				return false;
			}
			if (ShowPopoverWhenHighlight && !InWorkerQueue)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// True for every action type not listed here, including build, upgrade, repair, cooldown,
	/// search, remove and any unrecognised string.
	/// </summary>
	public bool ShowActionProgress
	{
		get
		{
			return UserStructureObject.ActionType != "idle" && UserStructureObject.ActionType != "broken" && UserStructureObject.ActionType != "prebuild" && UserStructureObject.ActionType != "locked" && UserStructureObject.ActionType != "event" && UserStructureObject.ActionType != "adventure";
		}
	}

	/// <summary>
	/// True when the structure is waiting for a worker or has a worker id above zero assigned.
	/// </summary>
	public bool InWorkerQueue
	{
		get
		{
			if (!UserStructureObject.IsWaitingWorker)
			{
				return UserStructureObject.WorkerUserCharacterId > 0;
			}
			return true;
		}
	}

	public bool ShowPopoverWhenHighlight
	{
		get
		{
			// The outer condition holds only when none of three cases apply: a resource in
			// cooldown, a broken structure with no worker awaited whose RepairLevel is at or below
			// the user level, or an idle obstacle. Any of those three returns true; otherwise only
			// an idle treasure_box returns true.
			if ((!(UserStructureObject.ActionType == "cooldown") || !(UserStructureObject.StructureType == "resource")) && (!(UserStructureObject.ActionType == "broken") || UserStructureObject.IsWaitingWorker || UserStructureObject.RepairLevel > UserDataService.UserDataObject.UserLevel) && (!(UserStructureObject.ActionType == "idle") || !(UserStructureObject.StructureType == "obstacle")))
			{
				if (UserStructureObject.ActionType == "idle")
				{
					return UserStructureObject.StructureType == "treasure_box";
				}
				return false;
			}
			return true;
		}
	}

	public string ActionIcon
	{
		get
		{
			if (UserStructureObject.StructureType == "factory" && UserStructureObject.IsAnimalType)
			{
				return "crate";
			}
			return "hammer";
		}
	}

	public string EffectPopUpText
	{
		get
		{
			return _EffectPopUpText;
		}
		set
		{
			_EffectPopUpText = value;
			RaisePropertyChanged(() => EffectPopUpText);
		}
	}

	public string EffectType
	{
		get
		{
			return _EffectType;
		}
		set
		{
			_EffectType = value;
			RaisePropertyChanged(() => EffectType);
		}
	}

	public int EarnEffectAmount
	{
		get
		{
			return _EarnEffectAmount;
		}
		set
		{
			_EarnEffectAmount = value;
			RaisePropertyChanged(() => EarnEffectAmount);
		}
	}

	public int SpendEffectAmount
	{
		get
		{
			return _SpendEffectAmount;
		}
		set
		{
			_SpendEffectAmount = value;
			RaisePropertyChanged(() => SpendEffectAmount);
		}
	}

	public bool IsFinishRepair
	{
		get
		{
			return _IsFinishRepair;
		}
		set
		{
			_IsFinishRepair = value;
			RaisePropertyChanged(() => IsFinishRepair);
		}
	}

	/// <summary>
	/// Virtual so subclasses can extend setup; it only stores the object that every other member
	/// reads.
	/// </summary>
	public virtual void Init(UserStructureObject userStructureObject)
	{
		UserStructureObject = userStructureObject;
	}

	/// <summary>
	/// Action types without a case, such as prebuild, do nothing; most hooks are empty in this base
	/// class.
	/// </summary>
	public void DoPerformAction()
	{
		switch (UserStructureObject.ActionType)
		{
		case "broken":
			DoPerformActionWhenBroken();
			break;
		case "repair":
			DoPerformActionWhenRepair();
			break;
		case "idle":
			DoPerformActionWhenIdle();
			break;
		case "build":
			DoPerformActionWhenBuild();
			break;
		case "upgrade":
			DoPerformActionWhenUpgrade();
			break;
		case "event":
			DoPerformActionWhenEvent();
			break;
		case "search":
			DoPerformActionWhenSearch();
			break;
		case "cooldown":
			DoPerformActionWhenCooldown();
			break;
		case "adventure":
			DoPerformActionWhenAdventure();
			break;
		case "remove":
			DoPerformActionWhenRemove();
			break;
		case "locked":
			DoPerformActionWhenLocked();
			break;
		}
	}

	protected virtual void DoPerformActionWhenBroken()
	{
		// Only a repair level above the user's sets text; for example RepairLevel 8 at user level
		// 5 gives "Unlock at Level 8!".
		if (UserStructureObject.RepairLevel > UserDataService.UserDataObject.UserLevel)
		{
			EffectPopUpText = "Unlock at Level " + UserStructureObject.RepairLevel + "!";
		}
	}

	protected virtual void DoPerformActionWhenRepair()
	{
	}

	protected virtual void DoPerformActionWhenIdle()
	{
	}

	protected virtual void DoPerformActionWhenBuild()
	{
		// Finishes only once the timer is at or below zero; a tap while time remains does nothing
		// here, and speeding up goes through DoRush.
		if (UserStructureObject.RemainActionTime <= 0)
		{
			UserDataService.FinishBuildAction(UserStructureObject);
		}
	}

	protected virtual void DoPerformActionWhenUpgrade()
	{
		if (UserStructureObject.RemainActionTime <= 0)
		{
			UserDataService.FinishUpgradeAction(UserStructureObject);
		}
	}

	protected virtual void DoPerformActionWhenEvent()
	{
	}

	protected virtual void DoPerformActionWhenSearch()
	{
	}

	protected virtual void DoPerformActionWhenCooldown()
	{
	}

	protected virtual void DoPerformActionWhenAdventure()
	{
	}

	protected virtual void DoPerformActionWhenRemove()
	{
	}

	protected virtual void DoPerformActionWhenLocked()
	{
	}

	/// <summary>
	/// Coin, gem and xp are checked in that order and each overwrites the last, so only the final
	/// positive one is shown: earning 10 coin and 5 xp leaves EffectType "xp" and EarnEffectAmount
	/// 5.
	/// </summary>
	public virtual void OnUserStructureActionFinished(object sender, UserStructureActionFinishedEventArgs e)
	{
		if (e.EarnCoin > 0)
		{
			EffectType = "coin";
			EarnEffectAmount = e.EarnCoin;
		}
		if (e.EarnGem > 0)
		{
			EffectType = "gem";
			EarnEffectAmount = e.EarnGem;
		}
		if (e.EarnXp > 0)
		{
			EffectType = "xp";
			EarnEffectAmount = e.EarnXp;
		}
		if (e.EarnItemObjectList != null)
		{
			// The last argument to each item effect grows by 0.5 per item, giving 0, 0.5, 1.0 for
			// three items.
			float num = 0f;
			bool flag = false;
			foreach (EarnItemObject earnItemObject in e.EarnItemObjectList)
			{
				if (earnItemObject.UserItemObject.ItemType == "expansion")
				{
					InteractEffect.EarnExpansionItemEffect(UserStructureObject.Position, earnItemObject.UserItemObject.IconName, earnItemObject.EarnQuantity, num);
					flag = true;
				}
				else
				{
					InteractEffect.EarnItemEffect(UserStructureObject.Position, earnItemObject.UserItemObject.IconName, earnItemObject.EarnQuantity, num);
				}
				num += 0.5f;
			}
			// The sound plays once after the loop, however many expansion items were earned.
			if (flag)
			{
				UserDataService.PlayAudio("sfx_drop_expansion");
			}
		}
		// Repairs, and builds of non-animal structures, set IsFinishRepair; nothing in this class
		// sets it back to false.
		if (e.StructureActionType == "repair" || (e.StructureActionType == "build" && !UserStructureObject.IsAnimalType))
		{
			IsFinishRepair = true;
		}
	}

	public void OnUserStructureCurrencySpent(object sender, UserStructureCurrencySpentEventArgs e)
	{
		// Zero or negative amounts leave the effect properties unchanged.
		if (e.Amount > 0)
		{
			EffectType = e.CurrencyType;
			SpendEffectAmount = e.Amount;
		}
	}

	public void OnHighlightStructureMessage(HighlightStructureMessage message)
	{
		// The message content is ignored; any highlight message sets the flag, and nothing here
		// clears it.
		Highlighted = true;
	}

	public ICommand ButtonClickCommand
	{
		get
		{
			// Each command is created on first read and cached in its field, so bindings get the
			// same instance every time; this one does nothing when run.
			return _ButtonClickCommand ?? (_ButtonClickCommand = new MvxCommand((Action)delegate
			{
			}));
		}
	}

	public ICommand RemovePreBuildCommand
	{
		get
		{
			return _RemovePreBuildCommand ?? (_RemovePreBuildCommand = new MvxCommand(DoRemovePreBuild));
		}
	}

	public void DoRemovePreBuild()
	{
		UserDataService.RemovePreBuildStructure();
	}

	public ICommand CheckCanBuildCommand
	{
		get
		{
			return _CheckCanBuildCommand ?? (_CheckCanBuildCommand = new MvxCommand(delegate
			{
				CheckCanBuild();
			}));
		}
	}

	public ICommand BuildCommand
	{
		get
		{
			return _BuildCommand ?? (_BuildCommand = new MvxCommand<bool>(delegate(bool rush)
			{
				DoBuild(rush);
			}));
		}
	}

	/// <summary>
	/// Rushing skips CheckCanBuild and passes true to BuildUserStructure; a normal build runs only
	/// if the check passes.
	/// </summary>
	public void DoBuild(bool rush)
	{
		if (!rush)
		{
			if (CheckCanBuild())
			{
				UserDataService.BuildUserStructure(UserStructureObject);
			}
		}
		else
		{
			UserDataService.BuildUserStructure(UserStructureObject, true);
		}
	}

	public bool CheckCanBuild()
	{
		ActionFailReason reason;
		// Updates the bound CanBuild flag as a side effect, so every call raises a property
		// change.
		CanBuild = UserDataService.CanBuildStructure(UserStructureObject, out reason);
		if (!CanBuild)
		{
			// ActionFailReason is tested as bit flags; when the worker bit is set, the other bits
			// go only to this handler, which sets BuildAndRush once the callback reports true.
			if ((reason & ActionFailReason.NotEnoughWorker) != 0)
			{
				HUDViewModel.ActionFailReasonHandle(reason, delegate(bool bo)
				{
					if (bo)
					{
						BuildAndRush = true;
					}
				}, UserStructureObject);
			}
			else
			{
				StructureStatusObject buildStructureStatusObject = UserDataService.GetBuildStructureStatusObject(UserStructureObject);
				// The requirement list is looked up for the current count of structures with this
				// id.
				List<ItemRequirementObject> itemRequirementList = UserDataService.GetItemRequirementList("build", UserStructureObject.StructureId, UserDataService.GetUserStructureCount(UserStructureObject.StructureId));
				HUDViewModel.ActionFailReasonHandle(reason, itemRequirementList, buildStructureStatusObject.UnlockLevel, buildStructureStatusObject.RequireCoin, buildStructureStatusObject.RequireGem, delegate(bool allItemBought)
				{
				}, UserDataService.GetStatisticName(UserDataService.GetGameSystemByStructureType(buildStructureStatusObject.StructureType), buildStructureStatusObject.StructureName));
			}
		}
		return CanBuild;
	}

	public ICommand RepairCommand
	{
		get
		{
			return _RepairCommand ?? (_RepairCommand = new MvxCommand(DoRepair));
		}
	}

	private void DoRepair()
	{
		ActionFailReason reason;
		// On failure the same reason goes to the HUD along with the repair status and the item
		// requirements for a count of 1.
		if (UserDataService.CanRepairStructure(UserStructureObject, out reason))
		{
			UserDataService.RepairUserStructure(UserStructureObject);
			return;
		}
		StructureStatusObject repairStructureStatusObject = UserDataService.GetRepairStructureStatusObject(UserStructureObject);
		List<ItemRequirementObject> itemRequirementList = UserDataService.GetItemRequirementList("repair", UserStructureObject.StructureId, 1);
		HUDViewModel.ActionFailReasonHandle(reason, itemRequirementList, repairStructureStatusObject.UnlockLevel, repairStructureStatusObject.RequireCoin, repairStructureStatusObject.RequireGem, null, UserDataService.GetStatisticName(UserDataService.GetGameSystemByStructureType(repairStructureStatusObject.StructureType), repairStructureStatusObject.StructureName));
	}

	public ICommand FreeSpotCommand
	{
		get
		{
			return _FreeSpotCommand ?? (_FreeSpotCommand = new MvxCommand(DoFreeSpot));
		}
	}

	private void DoFreeSpot()
	{
		UserDataService.FreeAllUserStructureSpot(UserStructureObject);
	}

	public ICommand MoveCommand
	{
		get
		{
			return _MoveCommand ?? (_MoveCommand = new MvxCommand(DoMove));
		}
	}

	public void DoMove()
	{
		UserDataService.MoveUserStructure(UserStructureObject);
	}

	public ICommand RushCommand
	{
		get
		{
			return _RushCommand ?? (_RushCommand = new MvxCommand(DoRush));
		}
	}

	private void DoRush()
	{
		// Only repair, build, upgrade and cooldown actions with time remaining can be rushed; any
		// other state makes the command do nothing.
		if (UserStructureObject.RemainActionTime > 0 && (UserStructureObject.ActionType == "repair" || UserStructureObject.ActionType == "build" || UserStructureObject.ActionType == "upgrade" || UserStructureObject.ActionType == "cooldown"))
		{
			if (UserDataService.CanSpendGem(UserStructureObject.RushGem))
			{
				UserDataService.PlayAudio("sfx_rush");
				UserDataService.RushUserStructure(UserStructureObject);
			}
			else
			{
				// Reports NotEnoughGem with RushGem as the only requirement, zero coin and level,
				// and no items.
				HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughGem, null, 0, 0, UserStructureObject.RushGem, null, string.Empty);
			}
		}
	}

	public ICommand PerformActionCommand
	{
		get
		{
			return _PerformActionCommand ?? (_PerformActionCommand = new MvxCommand(DoPerformAction));
		}
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		// An object that is not a UserStructureViewModel becomes null through the as cast and
		// compares unequal.
		return Equals(obj as UserStructureViewModel);
	}

	public bool Equals(UserStructureViewModel other)
	{
		if (other == null)
		{
			return false;
		}
		// Both the structure id and the locked structure id must match.
		return UserStructureObject.UserStructureId == other.UserStructureObject.UserStructureId && UserStructureObject.LockedUserStructureId == other.UserStructureObject.LockedUserStructureId;
	}

	public override int GetHashCode()
	{
		// Uses only UserStructureId, which equal instances always share, so equal view models hash
		// alike.
		return UserStructureObject.UserStructureId.GetHashCode();
	}
}
