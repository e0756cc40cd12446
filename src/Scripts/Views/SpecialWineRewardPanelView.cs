/*
 * Shows the reward for one wine item. On load it subscribes to UserWineItemObject and redraws the
 * icon and the star row whenever that property changes. While the panel is visible, it listens to
 * every global FingerGestures event so that a tap runs the close command. It also turns off
 * UseSendMessage on five gesture components of the camera controller singleton. ViewDidDisappear
 * undoes both steps, so the appear and disappear overrides must stay paired, or the camera
 * components keep the wrong setting.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using BrineTor.ViewModels;
using Cirrious.CrossCore.WeakSubscription;

[MvxUnityView("Views/UI/SpecialWineRewardPanelView")]
public class SpecialWineRewardPanelView: BaseCollectionViewController<SpecialWineRewardPanelViewModel>
{

    public UIGrid StarGrid;
    public UISprite ItemIcon;

    protected override void ViewDidLoad ()
    {
        base.ViewDidLoad ();
        var bindingSet = this.CreateBindingSet<SpecialWineRewardPanelView, SpecialWineRewardPanelViewModel> ();
        bindingSet.Apply ();
        // The handler runs only on change notifications, not at load, so the icon and stars are
        // not drawn until UserWineItemObject is raised.
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.UserWineItemObject, OnUserSpecialWineSlotObjectChanged));
    }

    void OnUserSpecialWineSlotObjectChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        ItemIcon.spriteName = ViewModel.UserWineItemObject.IconName;
        // Every filled star shares one tier, chosen from the total: 1 or less gives bronze, 2
        // gives silver, and 3 or more gives gold. For example, quality 3 with five star sprites
        // gives three gold stars and then two empty ones.
        int star = ViewModel.UserWineItemObject.Quality;
        // The stars are filled in the order GetComponentsInChildren returns them, which is
        // hierarchy order.
        var stars = StarGrid.GetComponentsInChildren<UISprite> ();
        for (int i = 0; i < stars.Length; i++) {
            if (i < star) {
                stars [i].spriteName = star <= 2? (star<=1? UI_Atlas.BronzeStar :UI_Atlas.SilverStar): UI_Atlas.GoldStar;
            } else {
                stars [i].spriteName = UI_Atlas.EmptyStar;
            }
        }
    }

    void OnGestureEvent(Gesture gesture)
    {
        // The handler receives every FingerGestures event and checks only the gesture type, so a
        // tap anywhere closes the panel.
        if (gesture is TapGesture)
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }

    public override void ViewDidAppear (bool animated)
    {
        base.ViewDidAppear (animated);
        FingerGestures.OnGestureEvent += OnGestureEvent;
        // Stops the camera's recognizers and detectors from sending gesture messages while the
        // panel is open; ViewDidDisappear sets them back to true.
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
