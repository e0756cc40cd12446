/*
 * Holds one requirement row of an order board: its item, the position and scale values the view
 * binds to, and the caption shown with it. InitCommand must run after UserOrderBoardItemObject is
 * set, since it reads that item's type to choose the caption.
 */
using System.Windows.Input;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.ViewModels;
using UnityEngine;

public class OrderBoardItemElementViewModel : BaseItemElementViewModel
{
    bool _InitPosition;
    public bool InitPosition { get { return _InitPosition; } set { _InitPosition = value;RaisePropertyChanged(()=>InitPosition); } }

    UserOrderBoardItemObject _UserOrderBoardItemObject;
    public UserOrderBoardItemObject UserOrderBoardItemObject { get { return _UserOrderBoardItemObject; } set { _UserOrderBoardItemObject = value;RaisePropertyChanged(()=>UserOrderBoardItemObject); } }

    public string ItemRequirementStructureIcon;

    bool _IsCollecting;
    public bool IsCollecting { get { return _IsCollecting; } set { _IsCollecting = value;RaisePropertyChanged(()=>IsCollecting); } }



    float _MovePositionX = 0;
    public float MovePositionX { get { return _MovePositionX; } set { _MovePositionX = value;RaisePropertyChanged(()=>MovePositionX); } }

    float _MovePositionY = 0;
    public float MovePositionY { get { return _MovePositionY; } set { _MovePositionY = value;RaisePropertyChanged(()=>MovePositionY); } }

    /// <summary>
    /// Starts at 0 and becomes 1 in DoInit.
    /// </summary>
    float _Scale = 0;
    public float Scale { get { return _Scale; } set { _Scale = value;RaisePropertyChanged(()=>Scale); } }


    ICommand _InitCommand;
    public ICommand InitCommand { get { return _InitCommand ?? (_InitCommand = new MvxCommand<Vector2>(DoInit)); } }
    /// <summary>
    /// Copies the view-supplied vector into the move position; the caption depends on whether the
    /// item type is exactly "expansion".
    /// </summary>
    void DoInit(Vector2 vector)
    {
        MovePositionX = vector.x;
        MovePositionY = vector.y;
        Scale = 1;
        InfoText = (UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemType == "expansion") ? "Brought by Train and Guest" : "Get From";
    }

    ICommand _UpdateEnoughItemCommand;
    public ICommand UpdateEnoughItemCommand { get { return _UpdateEnoughItemCommand ?? (_UpdateEnoughItemCommand = new MvxCommand<UserItemObject>(DoUpdateEnoughItem)); } }
    /// <summary>
    /// Hands the item to the user data service, which updates the order board's enough-item state
    /// for it.
    /// </summary>
    void DoUpdateEnoughItem(UserItemObject userItemObject)
    {
        UserDataService.UpdateUserOrderBoardEnoughItemByUserItemObject(userItemObject);
    }
}
