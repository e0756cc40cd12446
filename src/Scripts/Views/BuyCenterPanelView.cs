/*
 * Drives the shop panel. The product collection, the close button and the coin and gem balances
 * are bound to the view model. The selected tab, the required-currency hint and the
 * purchase-finished animation are pushed into widgets by hand from property-change subscriptions.
 * Tab and arrow clicks send SetTabCommand, and OnTabChanged mirrors the resulting BuyCenterTab
 * back onto the toggles. A non-null PurchaseAnimationCallBack swaps the buy area for the finish
 * area, plays the animation, then closes the panel and runs and clears the callback. While the
 * panel is visible, the camera's gesture components have UseSendMessage off.
 */
using System.ComponentModel;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using EvdaFen.MvvmCross;
using EvdaFen.MvvmCross.ViewModels;
using EvdaFen.Simulation;
using UIKit;
using UnityEngine;
using SkeletonAnimation = Spine.Unity.SkeletonAnimation;
using Cirrious.CrossCore.WeakSubscription;

[MvxUnityView("Views/UI/BuyCenterPanelView")]
public class BuyCenterPanelView : BaseCollectionViewController<BuyCenterPanelViewModel>
{
    public UICollectionView IAPProducList;

    public UIButton CloseButton;

    public UIToggle CoinTab;
    public UIToggle GemTab;

    public UIToggle CoinArrow;
    public UIToggle GemArrow;

    public UISprite RequireIcon;
    public UILabel RequireAmount;

    public UILabel UserCoinLabel;
    public UILabel UserGemLabel;

    public Transform RequireCurrencyContainer;

    public GameObject BuyContainer;
    public GameObject FinishContainer;

    public Spine.Unity.SkeletonAnimation Animator;

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var set = this.CreateBindingSet<BuyCenterPanelView, BuyCenterPanelViewModel>();

        // The source wraps the list widget and is bound to IAPProductList, so each product becomes
        // an element row.
        var source = new MvxCollectionViewSource(IAPProducList);
        IAPProducList.Source = source;
        set.Bind(source).To(vm => vm.IAPProductList);

        set.Bind(CloseButton).To(vm => vm.CloseCommand);

        // Balances pass through the StringFormat converter with "{0}", so a coin value of 1500
        // shows as "1500".
        set.Bind(UserCoinLabel)
            .To(vm => vm.UserDataObject.UserCoin)
            .WithConversion(Converters.StringFormat, "{0}");
        set.Bind(UserGemLabel)
            .To(vm => vm.UserDataObject.UserGem)
            .WithConversion(Converters.StringFormat, "{0}");
        
        set.Apply();

        // These three properties are not bound, so their handlers update widgets directly. Weak
        // subscriptions avoid the view model holding the view, and AddDisposable ties their
        // lifetime to the view.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.BuyCenterTab, OnTabChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RequireAmount, OnRequireAmountChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.PurchaseAnimationCallBack, (s, e) => { OnPurchaseCallBackChange(); }));

        // The arrows jump to the other tab: clicking the coin arrow selects Gem, and clicking the
        // gem arrow selects Coin.
        UIEventListener.Get(CoinArrow.gameObject).onClick += OnGemTabClicked;
        UIEventListener.Get(GemArrow.gameObject).onClick += OnCoinTabClicked;

        UIEventListener.Get(CoinTab.gameObject).onClick += OnCoinTabClicked;
        UIEventListener.Get(GemTab.gameObject).onClick += OnGemTabClicked;
    }

    private void OnPurchaseCallBackChange()
    {
        // The subscription also fires when the callback is reset to null after the animation. This
        // check stops that change from replaying the animation.
        if (ViewModel.PurchaseAnimationCallBack == null)
        {
            return;
        }

        FinishContainer.SetActive(true);
        BuyContainer.SetActive(false);

        SkeletonAnimationController.SetSkin(Animator,ViewModel.AnimationName);
        // On completion the panel is closed first, then the callback is invoked, then it is
        // cleared. The clear raises the change again, and the null check above returns on it.
        SkeletonAnimationController.PlayeAnimation(Animator, "animation", false, (a, b, c) =>
        {
            ViewModel.CloseCommand.Execute(null);
            ViewModel.PurchaseAnimationCallBack();
            ViewModel.PurchaseAnimationCallBack = null;
        });
    }

    void OnCoinTabClicked(GameObject go)
    {
        ViewModel.SetTabCommand.Execute(BuyCenterPanelViewModel.Tab.Coin);
    }

    void OnGemTabClicked(GameObject go)
    {
        ViewModel.SetTabCommand.Execute(BuyCenterPanelViewModel.Tab.Gem);
    }

    void OnRequireAmountChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // The hint is hidden when RequireAmount is 0 or less. For example, 30 shows the container
        // with "30" and the coin or gem icon chosen by RequireCurrencyType.
        NGUITools.SetActive(RequireCurrencyContainer.gameObject, ViewModel.RequireAmount > 0);
        RequireIcon.spriteName = ViewModel.RequireCurrencyType == BuyCenterPanelViewModel.Tab.Coin ? UI_Atlas.Coin : UI_Atlas.Gem;
        RequireAmount.text = ViewModel.RequireAmount.ToString();
    }
    
    void OnTabChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Only the chosen tab and its arrow are set true. Any Tab value other than Coin or Gem
        // changes nothing.
        switch (ViewModel.BuyCenterTab)
        {
            case BuyCenterPanelViewModel.Tab.Coin:
                CoinTab.value = true;
                CoinArrow.value = true;
                break;
            case BuyCenterPanelViewModel.Tab.Gem:
                GemTab.value = true;
                GemArrow.value = true;
                break;
        }
    }

    private void OnGestureEvent(Gesture gesture)
    {
        if (gesture is TapGesture)
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);
        // Each showing starts with the buy area visible and the finish area hidden, undoing any
        // earlier purchase animation.
        BuyContainer.SetActive(true);
        FinishContainer.SetActive(false);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        // The camera's gesture and finger components stop delivering events through SendMessage
        // while the panel is open. ViewDidDisappear switches them back.
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

        // The subscriptions react only to later changes, so the current tab and requirement are
        // applied here by calling the handlers directly.
        OnTabChanged();
        OnRequireAmountChanged();
    }

    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);

        // Mirrors ViewDidAppear, so all five components use SendMessage again once the panel is
        // gone.
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }
}
