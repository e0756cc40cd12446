/*
 * Displays a recipe list in a collection view and binds the close, previous and next buttons to
 * view-model commands. The previous and next buttons are shown or hidden to follow two view-model
 * flags, using weak subscriptions that are released along with the view. While the panel is on
 * screen it listens to the global FingerGestures event so that any tap runs the close command. It
 * also turns off message sending on the camera's gesture recognizers and detectors. ViewDidAppear
 * and ViewDidDisappear must pair up, because the second one undoes every hook the first one adds.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using EvdaFen.Simulation;
using BrineTor.ViewModels;
using UnityEngine;

[MvxUnityView("Views/UI/RecipeBookPanelView")]
public class RecipeBookPanelView : BaseCollectionViewController<RecipeBookPanelViewModel>
{
    public MvxCollectionViewSource Source;
    public UIButton CloseButton;
    public UIButton PreviousButton;
    public UIButton NextButton;

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var bindingSet = this.CreateBindingSet<RecipeBookPanelView, RecipeBookPanelViewModel>();
        // The public Source field is replaced with a new source attached to CollectionView, so
        // RecipeList items reach the rows the collection view draws.
        Source = new MvxCollectionViewSource(CollectionView);
        CollectionView.Source = Source;
        bindingSet.Bind(Source).To(vm => vm.RecipeList);
        bindingSet.Bind(CloseButton).To(vm => vm.CloseCommand);
        bindingSet.Bind(PreviousButton).To(vm => vm.PreviousClickedCommand);
        bindingSet.Bind(NextButton).To(vm => vm.NextClickedCommand);
        // None of the bindings declared above take effect until Apply runs.
        bindingSet.Apply();

        // WeakSubscribe reports only later changes, so the starting visibility is set separately
        // in ViewDidAppear.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsNextButtonEnable, (s, e) => OnIsNextButtonEnableChanged()));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsPreviousButtonEnable, (s, e) => OnIsPreviousButtonEnableChanged()));
    }

    private void OnIsNextButtonEnableChanged()
    {
        NextButton.gameObject.SetActive(ViewModel.IsNextButtonEnable);
    }

    private void OnIsPreviousButtonEnableChanged()
    {
        PreviousButton.gameObject.SetActive(ViewModel.IsPreviousButtonEnable);
    }

    private void OnGestureEvent(Gesture gesture)
    {
        // Gestures of every type arrive through the global event, but only a tap closes the panel;
        // the rest are ignored.
        if (gesture is TapGesture)
            ViewModel.CloseCommand.Execute(null);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        // Re-syncs button visibility each time the panel appears, because the subscriptions fire
        // only on changes made after binding.
        OnIsNextButtonEnableChanged();
        OnIsPreviousButtonEnableChanged();
        FingerGestures.OnGestureEvent += OnGestureEvent;
        // Turns off message sending on the camera's recognizers and detectors while the panel is
        // open; ViewDidDisappear sets all of them back to true rather than to any earlier value.
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;
    }

    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);

        // Detaches from the static event; otherwise the hidden panel would keep receiving gestures
        // and closing itself on taps.
        FingerGestures.OnGestureEvent -= OnGestureEvent;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }

}
