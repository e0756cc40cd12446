/*
 * Modal panel listing items the player lacks. Its collection view is fed from NotEnoughItemList,
 * and the close button runs CloseCommand. A weak subscription shows or hides the close button
 * whenever ShowCloseButton changes.
 */
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross;
using EvdaFen.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using BrineTor.ViewModels;
using Cirrious.CrossCore.WeakSubscription;

[MvxUnityView("Views/UI/NotEnoughItemPanelView")]
public class NotEnoughItemPanelView : BaseCollectionViewController<NotEnoughItemPanelViewModel>, IMvxModalUnityView
{
	public MvxCollectionViewSource Source;
	public UIButton CloseButton;

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		var set = this.CreateBindingSet<NotEnoughItemPanelView, NotEnoughItemPanelViewModel>();

		this.Source = new MvxCollectionViewSource(this.CollectionView);
		this.CollectionView.Source = this.Source;
		set.Bind(this.Source).To(vm => vm.NotEnoughItemList);

		set.Bind(this.CloseButton).To(vm => vm.CloseCommand);
		set.Apply();

		this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.ShowCloseButton, this.OnShowCloseButtonChanged));
	}

	void OnShowCloseButtonChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// NGUITools.SetActive switches the whole button object, children included, to match the
		// flag.
		NGUITools.SetActive(this.CloseButton.gameObject, this.ViewModel.ShowCloseButton);
	}

	/// <summary>
	/// Appear and disappear only defer to the base controller.
	/// </summary>
	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
	}

	public override void ViewDidDisappear(bool animated)
	{
		base.ViewDidDisappear(animated);
	}
}
