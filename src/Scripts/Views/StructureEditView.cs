/*
 * Shows the overlay used while placing or moving a structure. OK, Cancel and Rotate clicks forward
 * to TargetView, which must be set before any click. OK is enabled only while IsIntersect is
 * false. Cancel is visible only for the "prebuild" action. A change to BuildAndRush ends editing
 * by itself. Each finishing action hides the edit and progress panels. Click listeners are
 * attached in Awake and removed in Dispose.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.CrossCore;

public class StructureEditView : BaseView<UserStructureViewModel> {

	public UIButton OKButton;
	public UIButton CancelButton;
	public UIButton RotateButton;

	public Transform EditView;
	public Transform ProgressView;
	public UIProgressBar ProgressBar;

	private UIFollow _Follow;
	public UIFollow Follow
	{
		get
		{
			// The first call searches the children for a UIFollow and caches it; the search
			// repeats only while none has been found.
			if (_Follow == null) {
				_Follow = GetComponentInChildren<UIFollow> ();
			}

			return _Follow;
		}
	}

	public UserStructureListView ListView { get; set; }

	public StructureView TargetView { get; set; }

	protected override void Awake()
	{
		base.Awake();

		this.DelayBind(() =>
			{
				var set = this.CreateBindingSet<StructureEditView, UserStructureViewModel>();
				set.Bind(OKButton).To(vm => vm.ButtonClickCommand);
				set.Bind(OKButton).For(s => s.isEnabled).To(vm => vm.IsIntersect)
					.WithConversion(Converters.Not);
				// Cancel's game object is active only when ActionType equals "prebuild".
				set.Bind(CancelButton.gameObject).To((UserStructureViewModel vm) => vm.UserStructureObject.ActionType).WithConversion(Converters.EqualTo, "prebuild");
				set.Apply();

				// This is called inside DelayBind so that ViewModel is set when the BuildAndRush
				// subscription is created.
				RegisterDisposables();
			});

		(UIEventListener.Get(OKButton.gameObject)).onClick += new UIEventListener.VoidDelegate(this.OnOkButtonClick);
		(UIEventListener.Get(CancelButton.gameObject)).onClick += new UIEventListener.VoidDelegate(this.OnCancelButtonClick);
		(UIEventListener.Get(RotateButton.gameObject)).onClick += new UIEventListener.VoidDelegate(this.OnRotateButtonClick);
	}

	private void OnBuildAndRushChanged ()
	{
		TargetView.EndEdit (true);
		EditView.gameObject.SetActive (false);
		ProgressView.gameObject.SetActive (false);
	}

	public override void RegisterDisposables()
	{
		base.RegisterDisposables();
		// The weak subscription is kept through AddDisposable so it is released with the view; any
		// BuildAndRush change commits with EndEdit(true).
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.BuildAndRush, (s, e) => OnBuildAndRushChanged()));

		// 设置按钮布局居中
		EditView.GetComponentInChildren<UIGrid> ().Reposition ();
	}

	protected override void Dispose(bool disposing)
	{
		// A fresh delegate can be removed here because delegate equality compares the target and
		// the method, so it matches the one added in Awake.
		if(disposing)
		{
			(UIEventListener.Get(OKButton.gameObject)).onClick -= new UIEventListener.VoidDelegate(this.OnOkButtonClick);
			(UIEventListener.Get(CancelButton.gameObject)).onClick -= new UIEventListener.VoidDelegate(this.OnCancelButtonClick);
			(UIEventListener.Get(RotateButton.gameObject)).onClick -= new UIEventListener.VoidDelegate(this.OnRotateButtonClick);
		}

		base.Dispose(disposing);
	}

	private void OnOkButtonClick(GameObject go)
	{
		// For "prebuild", OK first runs CheckCanBuildCommand; if CanBuild is still false it
		// returns and leaves the panels open.
		if (TargetView.ViewModel.UserStructureObject.ActionType == "prebuild") 
		{
			TargetView.ViewModel.CheckCanBuildCommand.Execute (null);
			if(!TargetView.ViewModel.CanBuild) return;
		}

		TargetView.EndEdit (false);
		EditView.gameObject.SetActive (false);
		ProgressView.gameObject.SetActive (false);
	}

	private void OnCancelButtonClick(GameObject go)
	{
		TargetView.CancelEdit ();
		EditView.gameObject.SetActive (false);
		ProgressView.gameObject.SetActive (false);
	}

	private void OnRotateButtonClick(GameObject go)
	{
		TargetView.RotateSelf ();
	}
}
