using System.ComponentModel;
using BrineTor.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using UnityEngine;

/// <summary>
/// An element showing an item: its button runs the click command, and pressing it shows the info panel
/// while the view model says so, unless the element handles presses itself (IsOverrideInfoBehavior).
/// </summary>
public abstract class BaseItemElementView : BaseElementView
{
	public UISprite Background;
	public UISprite ItemIcon;
	public UILabel ItemQuantityLabel;
	public UIButton ItemButton;
	public GameObject InfoContainer;
	public UILabel InfoLabel;

	protected bool IsOverrideInfoBehavior;

	public new BaseItemElementViewModel ViewModel
	{
		get { return DataContext as BaseItemElementViewModel; }
		set { DataContext = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		// DelayBind runs this only once a data context is set, because the bindings and the
		// subscription need a view model.
		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<BaseItemElementView, BaseItemElementViewModel>();
			set.Bind(ItemButton).To(vm => vm.ClickCommand);
			set.Bind(InfoContainer).To(vm => vm.IsShowInfoPanel);
			set.Bind(InfoLabel).To(vm => vm.InfoText);
			set.Apply();

			// This hook fires only on later changes, so subclasses see no call for the initial
			// value.
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsShowInfoPanel, OnIsShowInfoPanelChanged));
			if (ItemButton != null)
			{
				// The click binding above runs ClickCommand. This press listener is separate and
				// reports both press and release.
				UIEventListener.Get(ItemButton.gameObject).onPress += OnItemButtonPress;
			}
		});
	}

	private void OnItemButtonPress(GameObject go, bool isPressed)
	{
		// InfoCommand receives true on press and false on release, so the info shows only while
		// the button is held.
		if (!IsOverrideInfoBehavior && ViewModel.CanShowInfo)
		{
			ViewModel.InfoCommand.Execute(isPressed);
		}
	}

	/// <summary>
	/// Empty by default. Subclasses override it to react when the info panel is shown or hidden.
	/// </summary>
	protected virtual void OnIsShowInfoPanelChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
	}
}
