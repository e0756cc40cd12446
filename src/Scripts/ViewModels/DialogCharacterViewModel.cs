/*
 * One dialog character slot: it holds the character shown, whether the slot is active, and the
 * loop and trigger animations a view binds to. Init swaps in a new character only when the id
 * differs, then shows the slot with that character's animation. LoopAnimation starts as idle and,
 * like IsActive, notifies only on a real change. TriggerAnimation notifies on every set, so
 * setting the same trigger twice notifies both times.
 */
using EvdaFen.MvvmCross.ViewModels;
using BrineTor.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Models;

public class DialogCharacterViewModel : BaseViewModel
{
	DialogCharacterObject _DialogCharacterObject;
	public DialogCharacterObject DialogCharacterObject
	{
		get { return _DialogCharacterObject; }
		set {
			_DialogCharacterObject = value;
			RaisePropertyChanged(() => DialogCharacterObject);
		}
	}

	string _TriggerAnimation;
	public string TriggerAnimation
	{
		get { return _TriggerAnimation; }
		set {
			_TriggerAnimation = value;
			RaisePropertyChanged(() => TriggerAnimation);
		}
	}

	string _LoopAnimation = "idle";
	public string LoopAnimation
	{
		get { return _LoopAnimation; }
		set {
			if(_LoopAnimation == value) return;
			_LoopAnimation = value;
			RaisePropertyChanged(() => LoopAnimation);
		}
	}

	bool _IsActive;
	public bool IsActive
	{
		get { return _IsActive; }
		set {
			if(_IsActive == value) return;
			_IsActive = value;
			RaisePropertyChanged(() => IsActive);
		}
	}

	public DialogCharacterViewModel()
	{
	}

	public void Init (DialogCharacterObject dialogCharacterObject)
	{
		// When the id matches, the existing object is kept and no change notification is raised
		// for it, though its animation is still applied below.
		if(DialogCharacterObject == null || DialogCharacterObject.CharacterId != dialogCharacterObject.CharacterId) 
		{
			DialogCharacterObject = dialogCharacterObject;
		}

		ShowCharacter(dialogCharacterObject.Animation);
	}

	public void ShowCharacter(string loopAnimation)
	{
		IsActive = true;
		ShowLoopAnimation(loopAnimation);
	}

	public void ShowTriggerAnimation(string triggerAnimation)
	{
		TriggerAnimation = triggerAnimation;
	}

	public void ShowLoopAnimation(string loopAnimation)
	{
		LoopAnimation = loopAnimation;
	}

	public void HideCharacter()
	{
		IsActive = false;
	}
}
