/*
 * View model for one land tile group. It derives from BaseViewModel, so it declares its own popup
 * and effect properties. Init caches the group, its tiles and its locked structures. The tap
 * command and OnSelectTileGroupMessage both run DoPerformAction. That method shows a popup for the
 * first matching unlock failure flag, and otherwise opens the unlock panel for the group.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Models.DB;
using BrineTor.Services;
using UnityEngine;

/// <summary>
/// 用途：地基視圖模型
/// </summary>
public class TileGroupViewModel : BaseViewModel
{
	public TileGroupViewModel() {}

    /// <summary>
    /// 用途：使用者地基物件
    /// </summary>
    public UserTileGroupObject UserTileGroupObject { get; set; }

    /// <summary>
    /// 用途：使用者圖塊列表
    /// </summary>
    public IEnumerable<UserTile> UserTileList { get; set; }

    /// <summary>
    /// 用途：是否可解鎖
    /// </summary>
    public bool CanUnlock { get { return UserDataService.CanUnlockUserTileGroup(UserTileGroupObject); } }

    /// <summary>
    /// 用途：是否有合法的相鄰地基
    /// </summary>
    public bool HasAdjacentTileGroup { get { return UserDataService.HasAdjacentTileGroup(UserTileGroupObject); } }

    /// <summary>
    /// 用途：鎖定的建築物件列表
    /// </summary>
    public IEnumerable<UserStructureObject> LockedUserStructureObjectList { get; set; }
    

    private string _EffectPopUpText;
    /// <summary>
    /// 用途：彈出文字框效果
    /// </summary>
    public string EffectPopUpText
    {
        get { return _EffectPopUpText; }
        set
        {
            _EffectPopUpText = value;
            RaisePropertyChanged(() => EffectPopUpText);
        }
    }

    private string _EffectType;
    /// <summary>
    /// 用途：效果類型
    /// </summary>
    public string EffectType
    {
        get { return _EffectType; }
        set
        {
            _EffectType = value;
            RaisePropertyChanged(() => EffectType);
        }
    }

    private int _EarnEffectAmount;
    /// <summary>
    /// 用途：獲得效果數量
    /// </summary>
    public int EarnEffectAmount
    {
        get { return _EarnEffectAmount; }
        set
        {
            _EarnEffectAmount = value;
            RaisePropertyChanged(() => EarnEffectAmount);
        }
    }

    /// <summary>
    /// 用途：初始化
    /// </summary>
    public void Init(UserTileGroupObject userTileGroupObject)
    {
        UserTileGroupObject = userTileGroupObject;
        // The tiles and the locked structures are both looked up by the group's TileGroupId.
        UserTileList = UserDataService.GetUserTileListByTileGroupId(userTileGroupObject.TileGroupId);
        LockedUserStructureObjectList = UserDataService.GetLockedUserStructureObjectByTileGroupId(UserTileGroupObject.TileGroupId);
    }
    

    /// <summary>
    /// 用途：當使用者地基解鎖
    /// </summary>
    public void OnUserTileGroupUnlocked(object sender, UserTileGroupUnlockedEventArgs e)
    {
        // Only a positive XP gain updates the effect; zero leaves the previous effect values in
        // place.
        if(e.EarnXp > 0)
        {
            EffectType = "xp";
            EarnEffectAmount = e.EarnXp;
        }
    }

    /// <summary>
    /// 用途：當選定地基訊息
    /// </summary>
    public void OnSelectTileGroupMessage()
    {
        // Follows the same path as the tap command.
        DoPerformAction();
    }
    
    private ICommand _PerformActionCommand;
    /// <summary>
    /// 用途：執行地基動作指令
    /// </summary>
    public ICommand PerformActionCommand { get { return _PerformActionCommand ?? (_PerformActionCommand = new MvxCommand(DoPerformAction)); } }
    private void DoPerformAction()
    {
        ActionFailReason actionFailReason;

        // ActionFailReason is tested as bit flags, so several reasons can be set at once.
        if(!UserDataService.CanUnlockUserTileGroup(UserTileGroupObject, out actionFailReason))
        {
            // The checks run in a fixed order. If both NotEnoughLevel and NoAdjacentTileGroup are
            // set, only the level popup is shown.
            if((actionFailReason & ActionFailReason.NotEnoughLevel) != 0)
            {
               // For example, an UnlockLevel of 7 gives "Unlock at Level 7!".
               EffectPopUpText = "Unlock at Level " + UserTileGroupObject.UnlockLevel + "!"; 
               return;
            }
            else if((actionFailReason & ActionFailReason.NoAdjacentTileGroup) != 0)
            {
                EffectPopUpText = "Unlock a land nearby first"; 
                return;
            }
            else if((actionFailReason & ActionFailReason.NotAvailable) != 0)
            {
                EffectPopUpText = "Land not available yet"; 
                return;
            }
        }
        
        // Reached when unlocking is allowed, and also when it is refused for a reason none of the
        // three checks match.
        this.HUDViewModel.SelectedItem = this.HUDViewModel.UnlockTileGroupPanelViewModel;
        this.HUDViewModel.UnlockTileGroupPanelViewModel.Init(UserTileGroupObject);
    }
}
