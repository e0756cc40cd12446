/*
 * Holds the bindable state of one train slot, either the head with no item or a cart with a
 * FetcherItemObject, and forwards its two commands to delegates. Each property setter raises
 * PropertyChanged, and FunctionCommand and LoadCommand call OnClickDelegate and OnLoadDelegate
 * with the slot itself, leaving the game logic to whoever sets those delegates.
 */
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Windows.Input;
using BrineTor.Models;
using BrineTor.Services;

/// <summary>
/// Both delegates receive the slot that ran the command.
/// </summary>
public delegate void SlotClickedDelegate(TrainFetcherSlotViewModel vm);
public delegate void SlotLoadDelegate(TrainFetcherSlotViewModel vm);

public class TrainFetcherSlotViewModel : BaseViewModel 
{
    /// <summary>
    /// Public fields rather than properties, so assigning them raises no change notice; both must
    /// be set before either command runs.
    /// </summary>
    public SlotClickedDelegate OnClickDelegate;
    public SlotLoadDelegate OnLoadDelegate;

    private FetcherItemObject _FetcherItemObject;
    private int _RewardXP;
    private bool _IsEngineStart;
    private bool _isHead;
    private bool _IsShakeCart;
    private bool _ShowFunctionPanel;
    /// <summary>
    /// Null until assigned from outside; the panel sets it when a reward can be collected from this
    /// slot.
    /// </summary>
    private System.Action _OnCollectItemAction = null;
   
    public FetcherItemObject FetcherItemObject
    {
        get
        {
            return _FetcherItemObject;
        }

        set
        {
            _FetcherItemObject = value;
            // Raised on every assignment, even of the same object, so a self-assignment makes
            // bound views refresh.
            RaisePropertyChanged(() => FetcherItemObject);
        }
    }
    public int RewardXP
    {
        get
        {
            return _RewardXP;
        }

        set
        {
            _RewardXP = value;
            RaisePropertyChanged(() => RewardXP);
        }
    }
    public bool IsEngineStart
    {
        get
        {
            return _IsEngineStart;
        }

        set
        {
            _IsEngineStart = value;
            RaisePropertyChanged(() => IsEngineStart);
        }
    }
    public bool IsHead
    {
        get
        {
            return _isHead;
        }

        set
        {
            _isHead = value;
            RaisePropertyChanged(() => IsHead);
        }
    }
    public bool IsShakeCart
    {
        get
        {
            return _IsShakeCart;
        }
        set
        {
            _IsShakeCart = value;
            RaisePropertyChanged(() => IsShakeCart);
        }
    }    
    public bool ShowFunctionPanel
    {
        get
        {
            return _ShowFunctionPanel;
        }
        set
        {
            _ShowFunctionPanel = value;
            RaisePropertyChanged(() => ShowFunctionPanel);
        }
    }
    /// <summary>
    /// The on collect item action.
    /// </summary>
    public System.Action OnCollectItemAction
    {
        get
        {
            return _OnCollectItemAction;
        }
        set
        {
            _OnCollectItemAction = value;
            RaisePropertyChanged(() => OnCollectItemAction);
        }
    }
    #region Command
    private ICommand _functionCommand;
    private ICommand _loadCommand;
    public ICommand FunctionCommand
    {
        get
        {
            // Created on first read and reused after that.
            return _functionCommand ?? (_functionCommand = new MvxCommand(DoFunction));
        }
    }
    /// <summary>
    /// Dos the function.
    /// </summary>
    private void DoFunction()
    {
        OnClickDelegate(this);
    } 
    public ICommand LoadCommand
    {
        get
        {
            return _loadCommand ?? (_loadCommand = new MvxCommand(DoLoad));
        }
    }
    /// <summary>
    /// Dos the load.
    /// </summary>
    private void DoLoad()
    {
        OnLoadDelegate(this);
    }
    #endregion
    public TrainFetcherSlotViewModel()
    {}
    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init()
    {
    }

}
