/*
 * Runs a panel that binds its close and unlock buttons to view-model commands and shows the view
 * model's currency text. The label is recoloured by comparing the two numbers in a "have/need"
 * string. While the panel is visible it listens to global gestures, closes on any tap, and turns
 * off SendMessage on the camera's gesture components. ViewDidDisappear undoes both, so the two
 * overrides must stay paired.
 */
using System.ComponentModel;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using EvdaFen.Simulation;
using UnityEngine;
using Cirrious.CrossCore.WeakSubscription;

[MvxUnityView("Views/UI/UnlockTileGroupPanelView")]
public class UnlockTileGroupPanelView : BaseCollectionViewController<UnlockTileGroupPanelViewModel>
{
    public UIButton CloseButton, UnlockButton;
    public UILabel CurrencyLabel;
    
    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var bindingSet = this.CreateBindingSet<UnlockTileGroupPanelView, UnlockTileGroupPanelViewModel>();
		bindingSet.Bind(CloseButton).To (vm => vm.CloseCommand);
        bindingSet.Bind(UnlockButton).To(vm => vm.UnlockClickCommand);
        // The subscription is registered with AddDisposable so it is released along with the
        // view's other disposables.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrencyText, OnCurrencyChanged));
        bindingSet.Apply();
        // This runs the handler once by hand so the label is filled before the first change
        // notification arrives.
        OnCurrencyChanged();
    }
    private void OnCurrencyChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        CurrencyLabel.text = ViewModel.CurrencyText;
        // Text with no '/' gives fewer than two parts, so it is shown unchanged with whatever
        // colours the label already had.
        string[] curr = CurrencyLabel.text.Split('/');
        if(curr.Length >= 2)
        {
            // For example, "120/100" is green and shows "100", while "80/100" shows "100" in red.
            // int.Parse throws if either part is not an integer.
            if(int.Parse(curr[0]) >= int.Parse(curr[1]))
            {
                CurrencyLabel.effectColor = new Color(0.0f, 0.407f, 0.219f);
                CurrencyLabel.color = new Color(0.568f, 0.780f, 0.243f);
                CurrencyLabel.text = curr[1];
            }
            else
            {
                CurrencyLabel.effectColor = Color.black;
                CurrencyLabel.color = Color.white;
                // The NGUI colour tags [ff0000]…[-] draw only the required amount in red over the
                // white base colour.
                CurrencyLabel.text = string.Format("[ff0000]{0}[-]", curr[1]);
            }
        }
    }

    void OnGestureEvent(Gesture gesture)
    {
        if(gesture is TapGesture)
        {
            // The handler does not check where the tap landed, so a tap anywhere on screen closes
            // the panel.
            ViewModel.CloseCommand.Execute(null);
        }
    }

    public override void ViewDidAppear (bool animated)
    {
        base.ViewDidAppear (animated);

        FingerGestures.OnGestureEvent += OnGestureEvent;

        // These five flags are switched off here and set back to true in ViewDidDisappear.
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;
    }
    public override void ViewDidDisappear (bool animated)
    {
        base.ViewDidDisappear (animated);

        FingerGestures.OnGestureEvent -= OnGestureEvent;

        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }
}
