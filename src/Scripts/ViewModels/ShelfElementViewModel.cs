/*
 * Bindable state for one shelf slot. Each flag and the cost raise a change notification when set,
 * so the view redraws. Pressing the spend-gem button only calls the OnShelfItemClicked callback
 * the owner assigned. The element checks neither Cost nor its lock or block flags before doing so.
 */
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using System.Windows.Input;

/// <summary>
/// Takes no arguments, so the handler must already know which slot it belongs to.
/// </summary>
public delegate void OnShelfItemClicked();

public class ShelfElementViewModel : BaseViewModel
{   
    /// <summary>
    /// Set by the owner; while it is null the spend-gem button does nothing.
    /// </summary>
    public OnShelfItemClicked OnShelfItemClicked;
    private bool _IsShowAlertEffect;
    public bool IsShowAlertEffect
    {
        get { return _IsShowAlertEffect; }
        set 
        { 
            _IsShowAlertEffect = value;
            RaisePropertyChanged(() => IsShowAlertEffect);
        }
    }

    private bool _IsShowSpendGemButton;
    public bool IsShowSpendGemButton
    {
        get { return _IsShowSpendGemButton; }
        set 
        { 
            _IsShowSpendGemButton = value;
            RaisePropertyChanged(() => IsShowSpendGemButton);
        }
    }

    private int _Cost;
    /// <summary>
    /// Only stored for binding; nothing in this class reads it.
    /// </summary>
    public int Cost
    {
        get { return _Cost; }
        set 
        { 
            _Cost = value;
            RaisePropertyChanged(() => Cost);
        }
    }

    private bool _IsLock;
    public bool IsLock
    {
        get { return _IsLock; }
        set 
        { 
            _IsLock = value;
            RaisePropertyChanged(() => IsLock);
        }
    }

    private bool _IsBlock;
    public bool IsBlock
    {
        get { return _IsBlock; }
        set 
        { 
            _IsBlock = value;
            RaisePropertyChanged(() => IsBlock);
        }
    }

    private ICommand _SpendGemCommand;
    public ICommand SpendGemCommand
    {
        get {
            // Created on the first read and reused after that.
            return _SpendGemCommand ?? (_SpendGemCommand = new MvxCommand(DoSpendGem));
        }
    }

    void DoSpendGem(){
        if (OnShelfItemClicked != null)
        {
            OnShelfItemClicked();
        }
    }

    public ShelfElementViewModel ()
    {

    }
}
