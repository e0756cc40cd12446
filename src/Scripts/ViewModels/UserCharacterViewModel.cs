/*
 * Abstract base for character view models that holds the character's model object and the bindable
 * effect and serve-icon state. A single PerformActionCommand dispatches on the character's current
 * action type to virtual hooks, which do nothing unless a subclass overrides them. The enter,
 * leave and update-position commands take movement parameters from the view and write them back
 * through the user data service. Earn results and item-quantity changes arrive from the list view
 * model, which routes each event to the matching characters.
 */
using System.Linq.Expressions;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;
using Vectrosity;
using System.Windows.Input;

public abstract class UserCharacterViewModel : BaseViewModel
{
    /// <summary>
    /// A serve message sets this, and nothing in this class clears it.
    /// </summary>
    protected bool isServing;

    protected UserCharacterViewModel() : base()
    {
    }

    /// <summary>
    /// Init sets this. Every command and handler below reads it, so Init must run before any of
    /// them is invoked.
    /// </summary>
    public UserCharacterObject UserCharacterObject { get; set; }

    private string _ServeItemName;
    public string ServeItemName
    {
        get { return _ServeItemName; }
        set { _ServeItemName = value; RaisePropertyChanged(() => ServeItemName); }
    }

    private string _EffectType;
    public string EffectType {
        get { return _EffectType; }
        set { _EffectType = value; RaisePropertyChanged(() => EffectType); }
    }

    private int _EarnEffectAmount;
    public int EarnEffectAmount
    {
        get { return _EarnEffectAmount; }
        set { _EarnEffectAmount = value; RaisePropertyChanged(() => EarnEffectAmount); }
    }

    public virtual void Init(UserCharacterObject userCharacterObject)
    {
        UserCharacterObject = userCharacterObject;
    }

    private ICommand _PerformActionCommand;

    /// <summary>
    /// The command is created on first access and reused afterwards, and the other commands follow
    /// the same pattern.
    /// </summary>
    public ICommand PerformActionCommand
    {
        get
        {
            return _PerformActionCommand ?? (_PerformActionCommand = new MvxCommand(DoPerformAction));
        }
    }

    /// <summary>
    /// An action type without a case here, such as the "repair" that workers set, falls through and
    /// nothing happens.
    /// </summary>
    private void DoPerformAction()
    {
        var actionType = UserCharacterObject.ActionType;
        switch (actionType)
        {
            case "adventure": DoPerformActionWhenAdventure(); break;
            case "build": DoPerformActionWhenBuild(); break;
            case "idle": DoPerformActionWhenIdle(); break;
            case "leave": DoPerformActionWhenLeave(); break;
            case "order": DoPerformActionWhenOrder(); break;
            case "pending": DoPerformActionWhenPending(); break;
            case "remove": DoPerformActionWhenRemove(); break;
            case "search": DoPerformActionWhenSearch(); break;
            case "serve": DoPerformActionWhenServe(); break;
        }
    }

    protected virtual void DoPerformActionWhenAdventure()
    {
    }

    protected virtual void DoPerformActionWhenBuild()
    {
    }

    protected virtual void DoPerformActionWhenIdle()
    {
    }

    protected virtual void DoPerformActionWhenLeave()
    {
    }

    protected virtual void DoPerformActionWhenOrder()
    {
    }

    protected virtual void DoPerformActionWhenPending()
    {
    }

    protected virtual void DoPerformActionWhenRemove()
    {
    }

    protected virtual void DoPerformActionWhenSearch()
    {
    }

    protected virtual void DoPerformActionWhenServe()
    {
    }

    /// <summary>
    /// Payload for the structure and position commands. Only X and Z of Position are stored, and Y
    /// is dropped.
    /// </summary>
    public class CharacterActionParameters
    {
        public int ActionUserStructureId { get; set; }
        public int Spot { get; set; }
        public Vector3 Position { get; set; }
        public float Rotation { get; set; }
    }

    private ICommand _EnterStructureCommand;

    public ICommand EnterStructureCommand
    {
        get
        {
            return _EnterStructureCommand ?? (_EnterStructureCommand = new MvxCommand<CharacterActionParameters>(OnEnterStructure));
        }
    }

    protected virtual void OnEnterStructure(CharacterActionParameters parameters)
    {
    }

    private ICommand _leaveStructureCommand;
    
    public ICommand LeaveStructureCommand
    {
        get
        {
            return _leaveStructureCommand ?? (_leaveStructureCommand = new MvxCommand(DoLeaveStructure));
        }
    }
    
    protected virtual void DoLeaveStructure()
    {
        // Resets the character to idle with no structure or spot. It then starts the second wine
        // tutorial step only if that step has not started yet, the first step has started or
        // finished, and this character is the one named by the second step's dialog.
        UserDataService.UpdateUserCharacterAction(UserCharacterObject, "idle", 0, 0);

        if (!UserDataService.IsTutorialStarted("FinishCraftSpecialWine2"))
        {
            if (UserDataService.IsTutorialFinished("FinishCraftSpecialWine1") ||
                UserDataService.IsTutorialStarted("FinishCraftSpecialWine1"))
            {
                if (UserCharacterObject.CharacterId == UserDataService.GetTutorialDialog("FinishCraftSpecialWine2").CharacterId)
                {
                    UserDataService.CheckStartTutorial("FinishCraftSpecialWine2");
                }
            }
        }
    }

    private ICommand _UpdatePositionCommand;
    
    public ICommand UpdatePositionCommand
    {
        get
        {
            return _UpdatePositionCommand ?? (_UpdatePositionCommand = new MvxCommand<CharacterActionParameters>(OnUpdatePosition));
        }
    }

    protected void OnUpdatePosition(CharacterActionParameters parameters)
    {
        UserCharacterObject.PositionX = parameters.Position.x;
        UserCharacterObject.PositionZ = parameters.Position.z;
        UserCharacterObject.Rotation = parameters.Rotation;

        UserDataService.UpdateUserCharacterPosition(UserCharacterObject);
    }


    public void OnUserCharacterActionFinished(object sender, UserCharacterActionFinishedEventArgs e)
    {
        // The three checks run in order and each overwrites the previous one, so the last positive
        // amount wins. For example, coin 10 and xp 5 gives EffectType "xp" with amount 5.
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

        // Each earned item's effect is delayed by a further half unit, so the third item starts at
        // 1.0. The expansion sound plays once after the loop if any item was an expansion.
        var i = 0f;
        var HasExpansion = false;
        foreach (var earnItemObject in e.EarnItemObjectList)
        {
            if(earnItemObject.UserItemObject.ItemType == "expansion")
            {
                InteractEffect.EarnExpansionItemEffect(UserCharacterObject.Position, earnItemObject.UserItemObject.IconName, earnItemObject.EarnQuantity, i);
                HasExpansion = true;
            }
            else
            {
                InteractEffect.EarnItemEffect(UserCharacterObject.Position, earnItemObject.UserItemObject.IconName, earnItemObject.EarnQuantity, i);
            }

            i += 0.5f;
        }
        if(HasExpansion)
        {
            UserDataService.PlayAudio("sfx_drop_expansion");
        }
    }

    public void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
    {
        // The flag is recomputed only for this character's desired item and only when the wanted
        // quantity is positive. For example, wanting 3 and owning 2 sets it false.
        if (UserCharacterObject.DesireItemId == e.ItemId && UserCharacterObject.DesireItemQuantity > 0)
        {
            UserCharacterObject.HasDesireItem = UserDataService.GetUserItemObject(UserCharacterObject.DesireItemId).Quantity >= UserCharacterObject.DesireItemQuantity;
        }
    }

    public void OnServeCharacterMessage(string iconName)
    {
        isServing = true;
        ServeItemName = iconName;
    }
}
