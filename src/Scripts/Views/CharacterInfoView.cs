/*
 * Abstract base for character info views over UserCharacterViewModel, holding the list view and
 * character view it works with and a lazily found UIFollow.
 */
using System;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;

public abstract class CharacterInfoView : BaseView<UserCharacterViewModel>
{
	private UIFollow _Follow;

	#region Getters / Setters
	public UIFollow Follow
	{
		get
		{
			// The lookup is cached only once it finds a UIFollow in the children; while none is
			// found, every get searches again.
			if (_Follow == null)
			{
				_Follow = GetComponentInChildren<UIFollow>();
			}
			return _Follow;
		}
	}

	public UserCharacterListView ListView { get; set; }

	public CharacterView TargetView { get; set; }
	#endregion

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind((Action)(() =>
		{
			var set = this.CreateBindingSet<CharacterInfoView, UserCharacterViewModel>();
			set.Apply();
		}));
	}
}
