/*
 * Keeps at most two dialog character slots in step with messenger messages. Showing a character
 * activates its slot and hides the others. A new character fills an empty slot; once two slots
 * exist, the slots are reused in turn, first then last. Hide messages deactivate every slot, and
 * animation messages reach only active slots, with a trigger animation taking precedence over a
 * loop animation. Init must run before any message arrives, because it creates the list the
 * handlers walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdaFen.MvvmCross.ViewModels;
using System.Collections.ObjectModel;
using BrineTor.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Services;
using Cirrious.MvvmCross.ViewModels;
using BrineTor;
using BrineTor.Models;

public class DialogCharacterListViewModel : BaseViewModel
{
	ObservableCollection<DialogCharacterViewModel> _List;
	public ObservableCollection<DialogCharacterViewModel> List
	{
		get { return _List; }
		set {
			_List = value;
			RaisePropertyChanged(() => List);
		}
	}

	/// <summary>
	/// Chooses which slot is reused next; it starts with the first and flips after each reuse.
	/// </summary>
	bool _swapFirst = true;

	public DialogCharacterListViewModel()
	{
	}

	public void Init ()
	{
		List = new ObservableCollection<DialogCharacterViewModel>();

		Subscribe<ShowDialogCharacterMessage>(OnShowCharacterMessage, null);
		Subscribe<HideDialogCharacterMessage>(OnHideCharacterMessage, null);
		Subscribe<DialogCharacterAnimationMessage>(OnDialogCharacterAnimationMessage, null);
	}

	protected DialogCharacterViewModel CreateViewModel (DialogCharacterObject dialogObject)
	{
		var vm = new DialogCharacterViewModel();
		vm.Init(dialogObject);
		return vm;
	}

	void OnShowCharacterMessage(ShowDialogCharacterMessage message)
	{
		var foundDialog = false;

		// Every slot whose id matches is shown and every other slot is hidden, in one pass.
		foreach (var dialog in List)
		{
			if (dialog.DialogCharacterObject.CharacterId == message.DialogCharacterObject.CharacterId)
			{
				dialog.ShowCharacter(message.DialogCharacterObject.Animation);
				foundDialog = true;
			}
			else
			{
				dialog.HideCharacter();
			}
		}

		if (!foundDialog)
		{
			// Example: after characters A and B fill both slots, C replaces A, D replaces B, and E
			// replaces the first slot again.
			if (List.Count < 2)
			{
				List.Add(CreateViewModel(message.DialogCharacterObject));
			}
			else
			{
				if (_swapFirst)
				{
					// Init swaps in the new character and shows it; the loop above has already
					// hidden the other slot.
					List.First().Init(message.DialogCharacterObject);
				}
				else
				{
					List.Last().Init(message.DialogCharacterObject);
				}
				_swapFirst = !_swapFirst;
			}
		}				
	}

	void OnHideCharacterMessage (HideDialogCharacterMessage message)
	{
		foreach (var dialog in List)
		{
			dialog.HideCharacter();
		}
	}

	void OnDialogCharacterAnimationMessage(DialogCharacterAnimationMessage message)
	{
		foreach (var dialog in List)
		{
			if (dialog.IsActive)
			{
				if (!string.IsNullOrEmpty(message.TriggerAnimation))
				{
					dialog.ShowTriggerAnimation(message.TriggerAnimation);
				}
				else if (!string.IsNullOrEmpty(message.LoopAnimation))
				{
					dialog.ShowLoopAnimation(message.LoopAnimation);
				}
			}
		}
	}
}
