/*
 * Item element for one ingredient of a special-wine recipe, holding the item, its quantity and
 * flags for drag-drop, tag display and tweening for the view to bind. Drag start and drag end
 * commands pass this element to callbacks the owner assigns. UpdateElement swaps in a new item
 * object.
 */
using Newtonsoft.Json;
using BrineTor.ViewModels;
using BrineTor.Models;
using BrineTor.Services;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;

public class SpecialWineCraftRequirementViewModel : BaseItemElementViewModel
{   
    /// <summary>
    /// Called with this element by DragStartCommand; nothing happens while it is null.
    /// </summary>
    public OnDragStartDelegate OnDropStartDelegate;
    /// <summary>
    /// Called with this element by DragEndCommand; nothing happens while it is null.
    /// </summary>
    public OnDragEndDelegate OnDropEndDelegate;

    private int _ItemQuantity;
    public int ItemQuantity
    {
        get { return _ItemQuantity; }
        set 
        {
            _ItemQuantity = value;
            RaisePropertyChanged(() => ItemQuantity);
        }
    }

    private UserItemObject _UserItemObject;
    public UserItemObject UserItemObject
    {
        get { return _UserItemObject; }
        set 
        { 
            _UserItemObject = value; 
            RaisePropertyChanged(() => UserItemObject);
        }
    }

    private bool _IsDragDropEnable;
    public bool IsDragDropEnable
    {
        get { return _IsDragDropEnable; }
        set {
            _IsDragDropEnable = value;
            RaisePropertyChanged(() => IsDragDropEnable);
        }
    }

    private bool _ShowItemTag;
    public bool ShowItemTag
    {
        get { return _ShowItemTag; }
        set 
        { 
            _ShowItemTag = value;
            RaisePropertyChanged(() => ShowItemTag);
        }
    }

    private bool _EnableTween;
    public bool EnableTween
    {
        get { return _EnableTween; }
        set {
            _EnableTween = value;
            RaisePropertyChanged(() => EnableTween);
        }
    }   

    /// <summary>
    /// Backs DragStartCommand and is created once, on the first read.
    /// </summary>
    private ICommand _DropStartCommand;
    public ICommand DragStartCommand
    {
        get 
        {
            return _DropStartCommand ?? (_DropStartCommand = new MvxCommand(DoDragStart));
        }
    }
    
    void DoDragStart(){
        if (OnDropStartDelegate != null)
        {
            OnDropStartDelegate(this);   
        }
    }

    private ICommand _DragEndCommand;
    public ICommand DragEndCommand
    {
        get 
        {
            return _DragEndCommand ?? (_DragEndCommand = new MvxCommand(DoDragEnd));
        }
    }

    void DoDragEnd(){
        if (OnDropEndDelegate != null)
        {
            OnDropEndDelegate(this);   
        }
    }

    /// <summary>
    /// Sets the property to null first, so bindings get two notifications, the first with null,
    /// even when the same item object is passed again.
    /// </summary>
    public void UpdateElement(UserItemObject userItemObject){
        UserItemObject = null;
        UserItemObject = userItemObject;
    }
}
