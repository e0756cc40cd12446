/*
 * Item element for a special wine in the dealer list, with a star count and a drag-drop flag for
 * the view to bind. Its drag start, drag end, press and click actions each hand this element to a
 * callback the owner assigns. The press callback also gets the state flag. Any callback left null
 * turns its action into a no-op.
 */
using BrineTor.Models;
using BrineTor.Services;
using Vectrosity;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using BrineTor.Messages;
using System.Windows.Input;
using BrineTor.ViewModels;

public class SpecialWineDealerElementViewModel : BaseItemElementViewModel
{   
    /// <summary>
    /// Shared icon name that this class does not read itself.
    /// </summary>
    public static readonly string EmptyStarIcon = "empty_star";
    public OnItemClickDelegate OnClickDelegate;
    public OnPressDelegate OnPressDelegate;
    public OnDragEndDelegate OnDragEndDelegate;
    public OnDragStartDelegate OnDragStartDelegate;

    /// <summary>
    /// Drag and drop starts out enabled until the owner changes it.
    /// </summary>
    private bool _IsDragDropEnabled = true;
    public bool IsDragDropEnabled
    {
        get { return _IsDragDropEnabled; }
        set { 
            _IsDragDropEnabled = value;
            RaisePropertyChanged(() => IsDragDropEnabled);
        }
    }
    private int _StarCount;
    public int StarCount
    {
        get { return _StarCount; }
        set { 
            _StarCount = value;
            RaisePropertyChanged(() => StarCount);
        }
    }

    private ICommand _DragStartCommand;
    public ICommand DragStartCommand
    {
        get 
        {
            // Created on the first read and reused, like the other commands here.
            return _DragStartCommand ?? (_DragStartCommand = new MvxCommand(DoDragStart));
        }
    }
    
    void DoDragStart ()
    {
        if (OnDragStartDelegate != null)
        {
            OnDragStartDelegate(this);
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

    void DoDragEnd ()
    {
        if (OnDragEndDelegate != null)
        {
            OnDragEndDelegate(this);
        }
    }

    private ICommand _PressCommand;
    public ICommand PressCommand
    {
        get
        {
            // A typed command, so the bool from the view is passed on as the press state.
            return _PressCommand ?? (_PressCommand = new MvxCommand<bool>(DoPress));
        }
    }

    void DoPress (bool state)
    {
        if (OnPressDelegate != null)
        {
            OnPressDelegate (this, state);
        }
    }

    /// <summary>
    /// Replaces the base click and only forwards to OnClickDelegate when one is set.
    /// </summary>
    protected override void DoClick()
    {
        if (OnClickDelegate != null)
        {
            OnClickDelegate(this);
        }
    }
}
