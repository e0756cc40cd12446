/*
 * Builds the upgrade panel for a user structure. Init fetches the upgrade status object and item
 * requirements and, below max rating, the reason an upgrade would fail. It then lists
 * current-versus-next rows: capacity and arrival period for bus stops, capacity for houses.
 * UpgradeItemRequirementViewModel is a plain row of labels and an icon. The upgrade command tries
 * the upgrade and rebuilds the panel through Init. On failure it logs a level shortfall or passes
 * the costs to the HUD handler, whose callback retries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;

public class UpgradeItemRequirementViewModel : BaseViewModel
{
	/// <summary>
	/// Previous and next values shown as text, plus the row's icon name and its description.
	/// </summary>
	public string PreviousLabel, NextLabel, UpgradeIcon, UpgradeLabel;
	/// <summary>
	/// On by default; Init turns it off for the bus arrival-time row.
	/// </summary>
	public bool ShowPersonIcons = true;
	public delegate void UpgradeDelegte(UpgradeItemRequirementViewModel vm);
}

public class UpgradePanelViewModel : BaseViewModel
{
	
	private ObservableCollection<UpgradeItemRequirementViewModel> _UpgradeItemRequirementList;
	public ObservableCollection<UpgradeItemRequirementViewModel> UpgradeItemRequirementList
	{
		get { return _UpgradeItemRequirementList; }
		set
		{
			_UpgradeItemRequirementList = value;
			RaisePropertyChanged(() => UpgradeItemRequirementList);
		}
	}

	private ActionFailReason _UpgradeReason;
	public ActionFailReason UpgradeReason
	{
		get { return _UpgradeReason; }
		set
		{
			_UpgradeReason = value;
			RaisePropertyChanged(() => UpgradeReason);
		}
	}

	private int _RequireCoin;
	public int RequireCoin
	{
		get { return _RequireCoin; }
		set
		{
			_RequireCoin = value;
			RaisePropertyChanged(() => RequireCoin);
		}
	}


	private bool _HasTimer;
	public bool HasTimer
	{
		get { return _HasTimer; }
		set
		{
			_HasTimer = value;
			RaisePropertyChanged(() => HasTimer);
		}
	}

	private StructureStatusObject _StructureStatusObject;
	public StructureStatusObject StructureStatusObject
	{
		get { return _StructureStatusObject; }
		set
		{
			_StructureStatusObject = value;
			RaisePropertyChanged(() => StructureStatusObject);
		}
	}

	private UserVehicleObject _UserVehicleObject;
	public UserVehicleObject UserVehicleObject
	{
		get { return _UserVehicleObject; }
		set
		{
			_UserVehicleObject = value;
			RaisePropertyChanged(() => UserVehicleObject);
		}
	}

	private List<ItemRequirementObject> _ItemRequirementObjectList;
	public List<ItemRequirementObject> ItemRequirementObjectList
	{
		get { return _ItemRequirementObjectList; }
		set
		{
			_ItemRequirementObjectList = value;
			RaisePropertyChanged(() => ItemRequirementObjectList);
		}
	}

	public UserStructureObject UserStructureObject { get; set; }
	
	public void Init(UserStructureObject userStructureObject)
	{
		// Init runs again after every upgrade attempt, so it starts by clearing held disposables
		// before rebuilding the panel.
		ClearDisposables();
		Publish(new RemovePreBuildStructureMessage(this));
		UserStructureObject = userStructureObject;

		StructureStatusObject = UserDataService.GetUpgradeStructureStatusObject(userStructureObject);
		ItemRequirementObjectList = UserDataService.GetItemRequirementList("upgrade",
																		userStructureObject.StructureId,
																		StructureStatusObject.Rating);

		// At max rating no check runs, so UpgradeReason keeps whatever value it already had.
		if (!userStructureObject.IsMaxRating)
		{
			ActionFailReason Reason;
			UserDataService.CanUpgradeUserStructure(UserStructureObject, out Reason);
			UpgradeReason = Reason;
		}

		var upgradeItemRequirementList = new ObservableCollection<UpgradeItemRequirementViewModel>();

		bool hasTimer = false;
		// Bus stop rows are added as capacity first and arrival period second; the index 1 used
		// below depends on that order.
		if (userStructureObject.StructureType == "vehicle_stop") {
			UserVehicleObject = UserDataService.GetUserVehicleObject("bus");


			upgradeItemRequirementList.Add(CreateViewModel(
				userStructureObject.ResortCapacity,
				StructureStatusObject.ResortCapacity,
				string.Format("current bus bring {0} guests", userStructureObject.ResortCapacity),
				UI_Atlas.Bus
			));
			upgradeItemRequirementList.Add(CreateViewModel(
				ConvertTime(UserVehicleObject.SpawnPeriod),
				ConvertTime(UserDataService.GetVehicleRatingSpawnPeriod(UserVehicleObject.VehicleId, StructureStatusObject.Rating)),
				string.Format("current bus arrives {0}", ConvertTime(UserVehicleObject.SpawnPeriod)),
				UI_Atlas.Time
			));
			upgradeItemRequirementList[1].ShowPersonIcons = false;

			hasTimer = true;
		} 
		else if (userStructureObject.StructureType == "house") {
			
			upgradeItemRequirementList.Add(CreateViewModel(
				userStructureObject.ResortCapacity,
				StructureStatusObject.ResortCapacity,
				string.Format("current maximum capacity {0}", userStructureObject.ResortCapacity),
				UI_Atlas.Upgrade
			));
		}
		
		// The properties are set only after the row list is fully built, so bindings receive the
		// finished list; HasTimer is true only for bus stops.
		HasTimer = hasTimer;
		RequireCoin = StructureStatusObject.RequireCoin;
		UpgradeItemRequirementList = upgradeItemRequirementList;
	}
	
	/// <summary>
	/// Formats a count of seconds with the shared TimerText converter, passing null for the type,
	/// parameter and culture.
	/// </summary>
	string ConvertTime(int sec) { return Converters.TimerText.Convert(sec, null, null, null).ToString(); }

	/// <summary>
	/// Turns both amounts into text, so 4 and 6 become the labels "4" and "6".
	/// </summary>
	UpgradeItemRequirementViewModel CreateViewModel(int currentAmount, int nextAmount, string description, string IconName)
	{
		return CreateViewModel(currentAmount.ToString(), nextAmount.ToString(), description, IconName);
	}
	UpgradeItemRequirementViewModel CreateViewModel(string currentAmount, string nextAmount, string description, string IconName)
	{
		UpgradeItemRequirementViewModel vm = new UpgradeItemRequirementViewModel {
			PreviousLabel = currentAmount,
			NextLabel = nextAmount,
			UpgradeLabel = description,
			UpgradeIcon = IconName
		};
		return vm;
	}


	private ICommand _UpgradeCommand;
	public ICommand UpgradeCommand
	{
		get
		{
			return _UpgradeCommand ?? (_UpgradeCommand = new MvxCommand(DoUpgrade));
		}
	}

	private ICommand _CanUpgradeCommand;
	public ICommand CanUpgradeCommand
	{
		get  {
			return _CanUpgradeCommand ?? (_CanUpgradeCommand = new MvxCommand<bool>(DoCanUpgrade));
		}
	}

	void DoCanUpgrade(bool canUpgrade) {

	}

	private void DoUpgrade()
	{
		ActionFailReason actionFailReason;
		switch (actionFailReason = UpgradeAction())
		{
			case ActionFailReason.NoFail:
				break;
			
			default:
				// The reason is tested as a bit flag. Any failure that includes NotEnoughLevel
				// only logs, even when combined with other reasons, and the HUD handler is
				// skipped.
				if ((actionFailReason & ActionFailReason.NotEnoughLevel) != 0) {
					UnityEngine.Debug.Log("not enough level");
				}
				else {
					// The HUD callback ignores whether all items were bought and simply calls
					// UpgradeAction again.
					HUDViewModel.ActionFailReasonHandle(
						actionFailReason,
						itemRequirementObjectList: ItemRequirementObjectList,
						requireLevel: StructureStatusObject.UnlockLevel,
						requireCoin: StructureStatusObject.RequireCoin,
						requireGem: StructureStatusObject.RequireGem,
						callback: isAllItemBought => UpgradeAction(),
						objectName: UserDataService.GetStatisticName("storage", StructureStatusObject.StructureName)
					);
				}
				break;
		}
	}

	ActionFailReason UpgradeAction()
	{
		ActionFailReason actionFailReason;
		if (UserDataService.CanUpgradeUserStructure(UserStructureObject, out actionFailReason))
		{
			UserDataService.UpgradeUserStructure(UserStructureObject);
		}
		// Init runs whether or not the upgrade happened, refreshing the rows, costs and
		// UpgradeReason for the structure's current rating.
		Init(UserStructureObject);
		return actionFailReason;
	}
}
