/*
 * Game-wide base view model. It adds popup and earn-effect properties, services resolved lazily
 * from the MvvmCross IoC container, commands to highlight a button or commit the game, and a close
 * routine. Each service getter resolves on first access and caches the result, so the service must
 * be registered before then. DoClose resets build tutorials that are no longer satisfied and
 * clears highlighting. It commits data when a HUD item other than the build panel is selected, and
 * clears the HUD selection unless a modal view model is visible.
 */
using System.Collections.Generic;
using EvdaFen.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using BrineTor.Models;
using BrineTor.Services;
using EvdaFen;
using BrineTor.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen.Net;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using UnityEngine;
using System;
using Cirrious.MvvmCross.Plugins.Sound;
using BrineTor.InteractEffect;

public abstract class BaseViewModel : EvdaFen.MvvmCross.ViewModels.BaseViewModel
{
	public delegate void OnClickDelegate (BaseViewModel vm);
	
	public System.Action OnDisplayedCallBack;

	string _EffectPopUpText;

	public string EffectPopUpText {
		get {
			return _EffectPopUpText;
		}
		set {
			_EffectPopUpText = value;
			RaisePropertyChanged(() => EffectPopUpText);
		}
	}

	/// <summary>
	/// Setting a new dictionary notifies listeners, but changing its entries in place raises
	/// nothing.
	/// </summary>
	Dictionary<string, int> _EarnEffect;
	
	public Dictionary<string, int> EarnEffect {
		get {
			return _EarnEffect;
		}
		set {
			_EarnEffect = value;
			RaisePropertyChanged(() => EarnEffect);
		}
	}

	private UserDataService _UserDataService;
	public UserDataService UserDataService
	{
		get
		{
			if (_UserDataService == null)
			{
				_UserDataService = Mvx.Resolve<UserDataService>();
			}

			return _UserDataService;
		}
	}

	private StatisticsService _StatisticsService;

    public StatisticsService StatisticsService
	{
		get
		{
			if (_StatisticsService == null)
			{
				_StatisticsService = Mvx.Resolve<StatisticsService>();
			}

			return _StatisticsService;
		}
	}

	private IMvxSound _IMvxSound;
	public IMvxSound IMvxSound
	{
		get{
			if (_IMvxSound == null)
			{
				_IMvxSound = Mvx.Resolve<IMvxSound>();
			}

			return _IMvxSound;
		}
	}

	private InteractEffect _InteractEffect;
	public InteractEffect InteractEffect
	{
		get
		{
			if (_InteractEffect == null)
			{
				_InteractEffect = Mvx.Resolve<InteractEffect>();
			}

			return _InteractEffect;
		}
	}

	private HUDViewModel _HUDViewModel;

	public HUDViewModel HUDViewModel
	{
		get
		    {
			if(_HUDViewModel == null)
			{
				_HUDViewModel = Mvx.Resolve<HUDViewModel>();
			}

			return _HUDViewModel;
		}
	}

	protected BaseViewModel ()
	{
	}

	ICommand _ShowHighlightEffectCommand;

	public ICommand ShowHighlightEffectCommand 
	{
		get 
		{
			// A non-null button turns the highlight on for that button; null turns highlighting
			// off.
			return this._ShowHighlightEffectCommand ?? (this._ShowHighlightEffectCommand = new MvxCommand<UIButton>((button) =>
			{
				if(button != null)
				{
					InteractEffect.ShowHightlightEffect(button, true);
				}
				else
				{
					InteractEffect.ShowHightlightEffect(null, false);
				}
			}));
		}
	}

	ICommand _UpdateGameCommand;
	public ICommand UpdateGameCommand 
	{
		get 
		{
			return this._UpdateGameCommand ?? (this._UpdateGameCommand = new MvxCommand(DoUpdateGame));
		}
	}

	protected void DoUpdateGame()
	{
        UserDataService.CommitDatabase(false);
        // A full garbage collection follows every commit made through this method.
        GC.Collect();
	}

	protected override bool DoClose()
	{
		// If the chicken build tutorial has started or finished but the user has no chicken
		// factory, the HUD resets that tutorial.
		if(UserDataService.IsTutorialStarted("BuildChickenButton1") || UserDataService.IsTutorialFinished("BuildChickenButton1"))
		{
			if(UserDataService.GetUserStructureObject("factory", "Chicken") == null)
			{
				HUDViewModel.ResetChickenTutorial();
			}
		}

		if(UserDataService.IsTutorialStarted("BuildServingSpotButton1") || UserDataService.IsTutorialFinished("BuildServingSpotButton1"))
		{
			// Requires a serving_spot structure object to exist, or reading StructureId throws. A
			// count of 1 or less resets the tutorial; for example, 1 resets it and 2 does not.
			if(UserDataService.GetUserStructureCount(UserDataService.GetUserStructureObject("serving_spot", string.Empty).StructureId, true) <= 1)
			{
				HUDViewModel.ResetServingSpotTutorial();
			}
		}

		InteractEffect.ShowHightlightEffect(null, false);

		// The two items are compared by their ToString text; when it matches the build panel's, no
		// commit is made.
		if(HUDViewModel.SelectedItem != null && !HUDViewModel.SelectedItem.ToString().Equals(HUDViewModel.BuildPanelViewModel.ToString()))
		{
			DoUpdateGame();
		}

		// While a modal view model is still visible, the HUD selection is kept.
		if(!(GetVisibleViewModel() is IModalViewModel))
		{
			HUDViewModel.SelectedItem = null;
		}
        return Close(this);
	}
}
