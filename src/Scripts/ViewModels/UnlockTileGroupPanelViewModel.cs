/*
 * Backs the panel for unlocking a tile group. Init marks the group as selected and shows the
 * user's coins against its unlock cost, and closing clears the selection. Unlock closes the panel
 * first and then tries the unlock. On failure it passes the reason and the group's item, level and
 * coin needs to the HUD, whose callback retries the same unlock.
 */
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;

public class UnlockTileGroupPanelViewModel : BaseViewModel
{
	public UserTileGroupObject UserTileGroupObject;

	private string _CurrencyText;
	public string CurrencyText
	{
		get { return _CurrencyText; }
		set
		{
			_CurrencyText = value;
			RaisePropertyChanged(() => CurrencyText);
		}
	}

	public void Init(UserTileGroupObject userTileGroupObject)
	{
		Publish(new RemovePreBuildStructureMessage(this));

		UserTileGroupObject = userTileGroupObject;
		UserTileGroupObject.IsSelected = true;
		// With 120 coins against an unlock cost of 300, CurrencyText reads 120/300.
		CurrencyText = string.Format("{0}/{1}", UserDataService.UserDataObject.UserCoin, UserTileGroupObject.UnlockCoin);
	}

	protected override bool DoClose()
	{
		UserTileGroupObject.IsSelected = false;
		return base.DoClose();
	}

	private ICommand _UnlockClickCommand;
	public ICommand UnlockClickCommand
	{
		get { return _UnlockClickCommand ?? (_UnlockClickCommand = new MvxCommand(DoUnlock)); }
	}

	private void DoUnlock()
	{
		// Closing first clears IsSelected before the unlock is attempted or the HUD failure
		// handling starts.
		DoClose();
		ActionFailReason actionFailReason;
		switch(actionFailReason = UnlockAction())
		{
			case ActionFailReason.NoFail:
				break;

			default:
				HUDViewModel.ActionFailReasonHandle(actionFailReason,
													itemRequirementObjectList: UserDataService.GetItemRequirementList("tile_group", UserTileGroupObject.TileGroupId),
													requireLevel: UserTileGroupObject.UnlockLevel,
													requireCoin: UserTileGroupObject.UnlockCoin,
													callback: isAllItemBought => UnlockAction());
				break;
		}
	}

	private ActionFailReason UnlockAction()
	{
		ActionFailReason actionFailReason;
		if (UserDataService.CanUnlockUserTileGroup(UserTileGroupObject, out actionFailReason))
		{
			UserDataService.UnlockUserTileGroup(UserTileGroupObject);
		}
		// The reason from the check is returned whether or not the unlock ran; DoUnlock treats
		// NoFail as success.
		return actionFailReason;
	}
}
