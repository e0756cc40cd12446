/*
 * Runs the wine storage panel. On load it binds two collection views to the view model's
 * SpecialWineStorageList and ShelfList through MvxCollectionViewSource, binds the coin and gem
 * labels, and subscribes to IsScrollable and UpdateShelfGrid. A change to IsScrollable resets the
 * scroll view and turns scrolling on or off; a change to UpdateShelfGrid re-enables the shelf
 * grid. While the panel is visible, a tap anywhere runs the close command and the camera
 * controller's gesture components stop sending messages. ViewDidDisappear reverses both steps.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using UIKit;
using BrineTor.ViewModels;
using Cirrious.CrossCore.WeakSubscription;



[MvxUnityView("Views/UI/SpecialWineStoragePanelView")]
public class SpecialWineStoragePanelView: BaseCollectionViewController<SpecialWineStoragePanelViewModel>
{
    public UILabel UserCoinLabel, UserGemLabel;
    public UICollectionView SpecialWineStorageList;
    public UICollectionView ShelfList;
    public UIScrollView ScrollView;

    protected override void ViewDidLoad ()
    {
        base.ViewDidLoad ();
        var bindingSet = this.CreateBindingSet<SpecialWineStoragePanelView, SpecialWineStoragePanelViewModel> ();
        // Each collection view gets its own source, which is assigned to the view and then bound,
        // so the view model's list reaches the view through it.
        var collectionViewSource = new MvxCollectionViewSource (SpecialWineStorageList);
        SpecialWineStorageList.Source = collectionViewSource;
        bindingSet.Bind (collectionViewSource).To (vm => vm.SpecialWineStorageList);
        bindingSet.Bind(UserCoinLabel).To(vm=>vm.UserDataObject.UserCoin).WithConversion (Converters.StringFormat, "{0}");
        bindingSet.Bind(UserGemLabel).To(vm=>vm.UserDataObject.UserGem).WithConversion (Converters.StringFormat, "{0}");
        var shelfListSource = new MvxCollectionViewSource (ShelfList);
        ShelfList.Source = shelfListSource;
        bindingSet.Bind (shelfListSource).To (vm => vm.ShelfList);
        // Apply comes after every Bind call so that all of the bindings above take effect.
        bindingSet.Apply ();
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsScrollable, OnIsScrollableChanged));
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.UpdateShelfGrid, OnUpdateShelfGridChanged));
        // Only IsScrollable is synced at load; the shelf grid stays as it is until UpdateShelfGrid
        // changes.
        OnIsScrollableChanged ();
    }

    void OnUpdateShelfGridChanged(object sender=null, System.ComponentModel.PropertyChangedEventArgs e=null){
        // The value of UpdateShelfGrid is never read; any change notification simply re-enables
        // the grid component.
        ShelfList.Grid.enabled = true;
    }
    void OnIsScrollableChanged(object sender=null, System.ComponentModel.PropertyChangedEventArgs e=null){
        // The position is reset before scrolling is toggled, so a panel that becomes
        // non-scrollable is left at its reset position instead of wherever it was scrolled.
        ScrollView.ResetPosition ();
        ScrollView.enabled = ViewModel.IsScrollable;
    }

    void OnGestureEvent(Gesture gesture)
    {
        if (gesture is TapGesture)
        {
            // The handler receives every FingerGestures event and checks only the gesture type, so
            // a tap anywhere closes the panel.
            ViewModel.CloseCommand.Execute(null);
        }
    }

    public override void ViewDidAppear (bool animated)
    {
        base.ViewDidAppear (animated);
        FingerGestures.OnGestureEvent += OnGestureEvent;
        // Stops the camera's recognizers and detectors from sending gesture messages while the
        // panel is open.
        MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;
	}

    public override void ViewDidDisappear (bool animated)
    {
        base.ViewDidDisappear (animated);
        FingerGestures.OnGestureEvent -= OnGestureEvent;
        // Sets true unconditionally on the same five components rather than restoring the values
        // they had before the panel appeared.
        MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
	}
}
