/*
 * Popover for an adventure structure that binds its item button to the view model's action
 * command. It also binds the visibility of the button and the more icon to the user's adventure
 * item count. It subscribes to that count's changes and runs the handler once right away.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.Binding.BindingContext;

public class AdventurePopoverView : StructurePopoverView
{
	public UIButton AdventureItemButton;
	public UISprite MoreIcon;

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind((Action)(() =>
		{
			var set = this.CreateBindingSet<AdventurePopoverView, AdventureViewModel>();
			set.Bind(AdventureItemButton).To(vm => vm.PerformActionCommand);

			// Both game objects use the same GreaterThan conversion against 0, so the button and
			// the icon always follow the same rule for the count.
			set.Bind(AdventureItemButton.gameObject).To(vm => vm.UserAdventureItemCount).WithConversion(Converters.GreaterThan, 0);
			set.Bind(MoreIcon.gameObject).To(vm => vm.UserAdventureItemCount).WithConversion(Converters.GreaterThan, 0);
			set.Apply();
		}));
	}

	public override void RegisterDisposables()
	{
		base.RegisterDisposables();

		// The weak subscription is handed to AddDisposable, so it is released together with the
		// view's other disposables rather than keeping the view alive.
		AddDisposable(((AdventureViewModel)ViewModel).WeakSubscribe(() => ((AdventureViewModel)TargetView.ViewModel).UserAdventureItemCount, OnUserAdventureItemCountChanged));
		// Called once by hand with null arguments so the handler runs for the count already
		// present, not only after the next change notification.
		OnUserAdventureItemCountChanged();
	}

	private void OnUserAdventureItemCountChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		var itemsToShow = Math.Min((TargetView.ViewModel as AdventureViewModel).UserAdventureItemCount, 4);
	}
}
