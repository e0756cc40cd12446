/*
 * Shows the boost panel, a Unity view bound to BoostPanelViewModel, which switches between a
 * structure tab and a boost tab with a scale-and-fade tween and closes through the view model's
 * close command. ViewDidLoad builds the tab map, binds the list source and close button,
 * subscribes to CurrentSelectType and runs the switch once. Each switch shrinks and fades
 * MainPanel for 0.2s, swaps the active tab and refreshes the boost items at that midpoint, then
 * grows the panel back unless closing. ViewDidAppear and ViewDidDisappear are a pair: they hook
 * and unhook gesture and item handlers and toggle the camera recognizers' SendMessage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using DG.Tweening;
using EvdaFen.Simulation;

// View MVVM
[MvxUnityView("Views/UI/BoostPanelView")]
public class BoostPanelView : BaseCollectionViewController<BoostPanelViewModel>
{
    // Import Mvx View To Inspector
    public MvxCollectionViewSource Source;
    public UIButton CloseButton;

	// Custom Component
    public GameObject StructureContainer;
    public GameObject BoostContainer;
    public UIGrid BoostItemGrid;
    public UIPanel BoostItemPanel;
    public UIPanel MainPanel;

    // Local Variables
    private Dictionary<BoostPanelViewModel.BoostSelectType, GameObject> BoostTabList;
    /// <summary>
    /// InnerElementView items under BoostItemGrid, inactive ones included, gathered in
    /// ViewDidAppear; the Boost case of the switch and the unhooking in ViewDidDisappear both read
    /// it.
    /// </summary>
    private InnerElementView[] MaterialList;

    /// <summary>
    /// Close maps to a null container, so the tab loop in OnCurrentSelectTypeChanged skips it and
    /// only Structure and Boost containers are toggled.
    /// </summary>
    protected override void ViewDidLoad()
    {
        // Custom Object Container
        BoostTabList = new Dictionary<BoostPanelViewModel.BoostSelectType, GameObject>() {
            {BoostPanelViewModel.BoostSelectType.Structure, StructureContainer},
            {BoostPanelViewModel.BoostSelectType.Boost, BoostContainer},
            {BoostPanelViewModel.BoostSelectType.Close, null},
        };

        base.ViewDidLoad();

        // Binding Definitation
        var bindingDescriptionSet = this.CreateBindingSet<BoostPanelView, BoostPanelViewModel>();

        // UICollectionView Binding [START]
        Source = new MvxCollectionViewSource(this.CollectionView);
        this.CollectionView.Source = Source;
        bindingDescriptionSet.Bind(Source)
            .To(vm => vm.UpgradeItemRequirementList);
        // UICollectionView Binding [END]

        bindingDescriptionSet.Bind(CloseButton)
            .To(vm => vm.CloseCommand);

        // Main Binding Execute
        bindingDescriptionSet.Apply();

        // Held through AddDisposable so the weak subscription is released with the view; every
        // CurrentSelectType change reruns the transition.
        AddDisposable(ViewModel.WeakSubscribe<BoostPanelViewModel.BoostSelectType>(() => ViewModel.CurrentSelectType, OnCurrentSelectTypeChanged));

        // Runs the transition once for the selection that is already current.
        OnCurrentSelectTypeChanged();
    }

    private void OnCurrentSelectTypeChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // Prepare Tween Sequence
        var mainTransform = MainPanel.transform;
        // The sequence carries the panel transform as its id (see SetId below), so a second switch
        // kills a transition still running.
        if (DOTween.IsTweening(mainTransform)) DOTween.Kill(mainTransform);
        var seq = DOTween.Sequence();
        // Scale and alpha both go to 0 over the same 0.2s, starting together.
        seq.Insert(0, mainTransform.DOScale(0f, 0.2f));
        seq.Insert(0, DOTween.To(() => MainPanel.alpha, x => MainPanel.alpha = x, 0f, 0.2f));
        // Runs at 0.2s, when the panel is fully shrunk, so the content swap is not seen.
        seq.InsertCallback(0.2f, () =>
        {
            // Errors are logged instead of thrown, so the grow-back tweens already inserted still
            // play.
            try
            {
                #region [Menu Selection]
                foreach (var t in BoostTabList)
                {
                    if (t.Value == null) continue;
                    else if (ViewModel.CurrentSelectType == t.Key) t.Value.SetActive(true);
                    else t.Value.SetActive(false);
                }

                #endregion
                switch (ViewModel.CurrentSelectType)
                {
                    case BoostPanelViewModel.BoostSelectType.Structure:
                        break;
                    case BoostPanelViewModel.BoostSelectType.Boost:
                        #region [Boost Icon Button Check User Current Boost Object 獲取當前Boost對象狀態]
                        // An item matches when a user's BoostType contains its object name; it is
                        // then renamed to that full BoostType, so the exact Equals in
                        // OnBoostItemClick finds it, and a later pass still matches because a
                        // string contains itself.
                        foreach (var t in MaterialList)
                        {
                            t.IsSelected = false;
                            t.ItemButton.isEnabled = true;

                            foreach (var s in ViewModel.UserStructureBoostObjectList)
                            {
                                if (s.BoostType.Contains(t.gameObject.name))
                                {
                                    t.gameObject.name = s.BoostType;
                                    // Detail popup starts hidden; OnBoostItemPress scales it up
                                    // while pressed.
                                    t.DetailLabel.transform.parent.localScale = Vector3.zero;
                                    t.DetailLabel.text = s.BoostType;
                                    t.InformationLabel.text = s.BoostTypeInfoText;
                                    t.IsSelected = true;
                                    // A boost at its maximum rating stays shown but its button is
                                    // disabled.
                                    if (s.IsMaxBoostRating) t.ItemButton.isEnabled = false;
                                }
                            }
                            // Items with no matching user boost are hidden; SetActive is called
                            // only when the state differs.
                            if (t.gameObject.activeSelf != t.IsSelected)
                                t.gameObject.SetActive(t.IsSelected);
                        }
                        #endregion
                        break;
                    case BoostPanelViewModel.BoostSelectType.Close:
                        // Killing the sequence here means its OnComplete grid reposition does not
                        // run.
                        seq.Kill();
                        ViewModel.CloseCommand.Execute(null);
                        break;
                }
            }
            catch (System.Exception ex) { Debug.LogError(ex); }
        });
        // Growth starts at 0.2s and lasts 0.4s, so a normal switch takes 0.6s; for Close it is
        // left out and the panel stays hidden.
        if (ViewModel.CurrentSelectType != BoostPanelViewModel.BoostSelectType.Close)
        {
            seq.Insert(0.2f, mainTransform.DOScale(1f, 0.4f));
            seq.Insert(0.2f, DOTween.To(() => MainPanel.alpha, x => MainPanel.alpha = x, 1f, 0.4f));
        }
        // The id set here is what IsTweening and Kill at the top look up.
        seq.SetId(mainTransform).Play().OnComplete(() =>
        {
            // Update Grid Layout
            BoostItemGrid.repositionNow = true;
            // Both grids are repositioned only after the panel is back at full size.
            Source.CollectionView.Grid.repositionNow = true;
        });
    }

    #region [Event]
    /// <summary>
    /// Press down scales the item's detail popup to 1 and fades every UIWidget under it to alpha 1
    /// over 0.3s; release takes both to 0.
    /// </summary>
    private void OnBoostItemPress(GameObject go, bool state)
    {
        InnerElementView ieview = go.GetComponentInParent<InnerElementView>();
        float fade = 0;
        if (state == true) fade = 1f;
        ieview.DetailLabel.transform.parent.transform.DOScale(fade, 0.3f);

        var children = ieview.DetailLabel.transform.parent.GetComponentsInChildren<UIWidget>();
        foreach (var x in children)
        {
            // Local copy so each lambda reads and writes its own widget.
            var target = x;
            DOTween.To(() => target.alpha, widget => target.alpha = widget, fade, 0.3f);
        }
    }

    /// <summary>
    /// Finds the user boost whose BoostType equals the item's object name, as renamed in the Boost
    /// case, and passes it to BoostItemClickCommand; no match only logs a warning.
    /// </summary>
    private void OnBoostItemClick(GameObject go)
    {
        InnerElementView ieview = go.GetComponentInParent<InnerElementView>();
        foreach (var s in ViewModel.UserStructureBoostObjectList)
            if (s.BoostType.Equals(ieview.gameObject.name))
            {
                ViewModel.BoostItemClickCommand.Execute(s);
                return;
            }

        Debug.LogWarning("No Boost type selected");
    }

    /// <summary>
    /// Any tap gesture closes the panel.
    /// </summary>
    private void OnGestureEvent(Gesture gesture)
    {
        if (gesture is TapGesture)
            ViewModel.CloseCommand.Execute(null);
    }
    #endregion

    #region [UIViewController Life Cycle Event]
    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);
        FingerGestures.OnGestureEvent += OnGestureEvent;
        // SendMessage is turned off on the camera's five recognizers and detectors while the panel
        // is shown; ViewDidDisappear sets each back to true.
        MonoSingleton<CameraController>.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        MonoSingleton<CameraController>.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        MonoSingleton<CameraController>.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        MonoSingleton<CameraController>.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        MonoSingleton<CameraController>.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

        //Material Icon Button 監聽
        MaterialList = BoostItemGrid.transform.GetComponentsInChildren<InnerElementView>(true);
        // Press is hooked on each item's icon and click on its button; ViewDidDisappear removes
        // the same handlers.
        foreach (var solt in MaterialList)
        {
			UIEventListener.Get(solt.ItemIcon.gameObject).onPress += OnBoostItemPress;
			UIEventListener.Get(solt.ItemButton.gameObject).onClick += OnBoostItemClick;
        }
    }

    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);
        // Undoes ViewDidAppear step by step, so the two calls must stay paired.
        FingerGestures.OnGestureEvent -= OnGestureEvent;
        MonoSingleton<CameraController>.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        MonoSingleton<CameraController>.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        MonoSingleton<CameraController>.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        MonoSingleton<CameraController>.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        MonoSingleton<CameraController>.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;

        //Material Icon Button 監聽
        foreach (var solt in MaterialList)
        {
			// Uses the same MaterialList filled in ViewDidAppear, so each removal matches an added
			// handler.
			UIEventListener.Get(solt.ItemIcon.gameObject).onPress -= OnBoostItemPress;
			UIEventListener.Get(solt.ItemButton.gameObject).onClick -= OnBoostItemClick;
        }
    }
    #endregion
}
