/*
 * Drives an NGUI storage panel from a StoragePanelViewModel through MvvmCross bindings and weak
 * property subscriptions. ViewDidLoad binds commands, labels and the item collection, then
 * subscribes to view-model properties so that each change runs a handler that writes values into
 * widgets. ViewDidAppear runs every handler once so the widgets show current state, and it routes
 * finger gestures away from the camera recognizers to this panel. ViewDidDisappear restores that
 * routing, so the two calls must come in pairs. The wrap grid asks the view model to fill each
 * recycled row through onInitializeItem.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using UnityEngine;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using EvdaFen.Simulation;
using BrineTor.Models;

[MvxUnityView("Views/UI/StoragePanelView")]
public class StoragePanelView : BaseCollectionViewController<StoragePanelViewModel>
{
    public MvxCollectionViewSource Source;

    public UILabel UserCoinLabel;
    public UILabel UserGemLabel;

    public UILabel TitleLabel;
    public UIScrollView DragPanel;
    public UISlider StorageCountBar;
    public UILabel StorageCountLabel;
    public UIGrid UpgradeGrid;
    public UIGrid ItemGrid;

    public UIButton UpgradeButton;
    public UIButton UpgradeButtonArea;

    public UIToggle ItemToggle;
    public UIToggle SpecialItemToggle;

    public GameObject DragArea;
    public GameObject ClickArea;
    public UIToggle UpgradeToggle;
    public UIToggle MaxRatingToggle;

    public UIWrapGridContent WrapContent;

    /// <summary>
    /// Child slots of UpgradeGrid, captured once at load; they form a fixed pool, so requirements
    /// beyond their count are never shown.
    /// </summary>
    private List<Transform> UpgradeItems;

    protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();
		var bindingSet = this.CreateBindingSet<StoragePanelView, StoragePanelViewModel> ();

        //初始化容器
        Source = new MvxCollectionViewSource(CollectionView);
        CollectionView.Source = Source;

        //建立View與Entities的Binding
        bindingSet.Bind(Source).To (vm => vm.ItemObjectList);

        bindingSet.Bind(UpgradeButton).To(vm=>vm.UpgradeCommand);
        bindingSet.Bind(UpgradeButtonArea).To(vm => vm.UpgradeCommand);
        bindingSet.Bind(UserCoinLabel).To(vm => vm.UserDataObject.UserCoin).WithConversion(Converters.StringFormat, "{0}");
        bindingSet.Bind(UserGemLabel).To(vm => vm.UserDataObject.UserGem).WithConversion(Converters.StringFormat, "{0}");

        //input資訊
        bindingSet.Bind(ItemToggle).For("onClick").To(vm => vm.LoadItemListCommand).CommandParameter(StoragePanelViewModel.StorageSelectType.Item);
        bindingSet.Bind(SpecialItemToggle).For("onClick").To(vm => vm.LoadItemListCommand).CommandParameter(StoragePanelViewModel.StorageSelectType.Special);
        
        bindingSet.Apply();

        // Each subscription holds the view weakly, and AddDisposable ties its lifetime to this
        // view.
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.SelectedType, OnSelectedItemTypeChanged));
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.UpgradeItemRequirementList, OnUpgradeItemRequirementChanged));
        // ItemBought reuses the requirement handler so owned quantities refresh after a purchase.
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.ItemBought, OnUpgradeItemRequirementChanged));
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.StorageCountFill, OnStorageCountFillChanged));
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsShowHighlightEffect, OnIsShowHighlightEffectChanged));
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.ContentLength, (s, e) => SetContentListLength ()));
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.SetContentIndex, (s, e) => SetContentListIndex()));

        WrapContent.onInitializeItem = onInitializeItem;

        UIEventListener.Get (DragArea).onDragStart += OnDragStart;
        UIEventListener.Get (DragArea).onClick += OnClick;
        UIEventListener.Get (ClickArea).onClick += OnClick;
        // Clicks here fire both the bound UpgradeCommand and ClickAreaCommand.
        UIEventListener.Get (UpgradeButtonArea.gameObject).onClick += OnClick;
        UpgradeItems = UpgradeGrid.GetChildList ();
    }

    /// <summary>
    /// The default arguments let ViewDidAppear call this directly. A change that arrives before the
    /// view appears is skipped here and applied by that call.
    /// </summary>
    private void OnIsShowHighlightEffectChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        if (IsViewAppeared) {
            if (ViewModel.IsShowHighlightEffect) {
                ViewModel.ShowHighlightEffectCommand.Execute (UpgradeButton);
            } else {
                ViewModel.ShowHighlightEffectCommand.Execute (null);
            }
        }
    }

    void OnDragStart(GameObject go){
        ViewModel.DragAreaCommand.Execute (null);
    }

    void OnClick(GameObject go){
        ViewModel.ClickAreaCommand.Execute (null);
    }

	private void OnSelectedItemTypeChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
        // Both toggles come from one SelectedType, so at most one is on; neither is on for any
        // other type.
        ItemToggle.value = ViewModel.SelectedType == StoragePanelViewModel.StorageSelectType.Item;
        SpecialItemToggle.value = ViewModel.SelectedType == StoragePanelViewModel.StorageSelectType.Special;
        // Moves the scroll back to its start after the list switches.
        DragPanel.ResetPosition ();

	}

    private void OnUpgradeItemRequirementChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        for(int i=0;i<UpgradeItems.Count;i++){
            // The test is the same as i < Count. With 5 slots and 2 requirements, slots 0 and 1
            // are filled and slots 2 to 4 are hidden.
            if (i <= ViewModel.UpgradeItemRequirementList.Count - 1) {
                NGUITools.SetActive (UpgradeItems [i].gameObject, true);
                // Includes inactive children and takes the first sprite and label found in each
                // slot.
                UpgradeItems [i].GetComponentsInChildren<UISprite> (true) [0].spriteName = ViewModel.UpgradeItemRequirementList[i].UserItemObject.IconName;
                var lable = UpgradeItems [i].GetComponentsInChildren<UILabel> (true) [0];
                lable.text = string.Format("{0}/{1}",ViewModel.UpgradeItemRequirementList [i].UserItemObject.Quantity, ViewModel.UpgradeItemRequirementList [i].RequireQuantity);
                // Runs the converter for its effect on the label itself; its return value is
                // dropped.
                Converters.LabelColor.Convert (lable, null, null, null);
            } else {
                NGUITools.SetActive (UpgradeItems [i].gameObject, false);
            }
        }
        // Makes the grid lay out only the slots still active on its next update.
        UpgradeGrid.repositionNow = true;
    }

    private void OnStorageCountFillChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        StorageCountBar.value = ViewModel.StorageCountFill;
        ((UISprite)StorageCountBar.foregroundWidget).spriteName = ViewModel.StorageCountFill >= 1? UI_Atlas.FullRed: ViewModel.StorageCountFill >= 0.5f? UI_Atlas.Full: UI_Atlas.FullGreen;

        StorageCountLabel.text = string.Format ("{0}/{1}", ViewModel.UserItemCount, ViewModel.StorageCount);
        TitleLabel.text = ViewModel.Title;

        // Turns on the max-rating toggle when the structure is at max rating, otherwise the
        // upgrade toggle.
        if (ViewModel.UserStructureObject.IsMaxRating) {
            MaxRatingToggle.Set (true);
        } else {
            UpgradeToggle.Set (true);
        }
    }

    void OnGestureEvent (Gesture gesture)
    {
        // Any tap closes the panel. This handler only runs while the view is appeared.
        if (gesture is TapGesture) {
            ViewModel.CloseCommand.Execute (null);
        }
    }

    public override void ViewDidAppear (bool animated)
    {
        base.ViewDidAppear (animated);

        FingerGestures.OnGestureEvent += OnGestureEvent;

        // Stops the camera's recognizers from broadcasting messages while the panel is open.
        // ViewDidDisappear sets them back to true, so the two lists must stay in step.
        CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = false;
        // Runs each handler once so the widgets match state that changed while the panel was
        // hidden.
        OnSelectedItemTypeChanged ();
        OnUpgradeItemRequirementChanged ();
        OnStorageCountFillChanged ();
        OnIsShowHighlightEffectChanged ();
        ItemGrid.repositionNow = true;
    }
    public override void ViewDidDisappear (bool animated)
    {
        base.ViewDidDisappear (animated);
        FingerGestures.OnGestureEvent -= OnGestureEvent;

        CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = true;
    }

    void onInitializeItem(GameObject go, int wrapIndex, int realIndex){
        // The wrap content may call this before a view model is attached.
        if (ViewModel != null) {
            ViewModel.OnInitItem (wrapIndex, realIndex);
        }
    }

    void SetContentListIndex ()
    {
    }

    void SetContentListLength()
    {
        // Sorting first makes the children match the scroll position before the index range
        // changes.
        WrapContent.SortBasedOnScrollMovement();
        // The index runs from zero, so 12 items give a maxIndex of 11, and a length of 0 gives -1.
        WrapContent.maxIndex = ViewModel.ContentLength - 1;
        TableReposition ();
    }

    public void TableReposition()
    {
        var springPanel = this.DragPanel.GetComponent<SpringPanel> ();
        this.DragPanel.ResetPosition ();

        // The spring animation only runs when a SpringPanel is present. It keeps x and z and moves
        // y to one item's height.
        if (springPanel != null) {
            springPanel.target = new UnityEngine.Vector3 (springPanel.target.x, WrapContent.itemSize, springPanel.target.z);
            springPanel.enabled = true;
        }
    }
}
