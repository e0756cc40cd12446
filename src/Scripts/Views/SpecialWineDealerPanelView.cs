/*
 * Drives a haggling and trade panel by binding two collection lists, two currency labels and four
 * buttons to a view model, and then reacting to the view model's property changes. ViewDidLoad
 * creates the bindings and the weak property subscriptions. It then calls most of the handlers
 * once so the widgets match the current state. Drag and drop onto the selection area or the item
 * button sends the dragged element's view model to DropCommand. While the panel is visible, the
 * camera's gesture components stop using SendMessage and a dialog character image fades in. Both
 * are undone when the panel disappears.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using DG.Tweening;
using EvdaFen.Simulation;
using BrineTor.Messages;
using BrineTor.Models;
using UnityEngine;
using Vectrosity;
using BrineTor.ViewModels;

[MvxUnityView("Views/UI/SpecialWineDealerPanelView")]
public class SpecialWineDealerPanelView : BaseCollectionViewController<SpecialWineDealerPanelViewModel>
{
    /// <summary>
    /// Both lists get a collection view source in ViewDidLoad, so they must be assigned before it
    /// runs.
    /// </summary>
    public UIKit.UICollectionView SpecialWineStorageList;
    public UIKit.UICollectionView ShelfList;
    public UIButton CloseButton;
    public UIButton HaggleButton;
    public UIButton DealButton;
    public UIButton ItemButton;
    public UIScrollView ScrollView;
    public UILabel ThoughtLabel;
    public UILabel DealerNameLabel;
    public UILabel CurrencyLabel;
    public UILabel UserCoinLabel;
    public UILabel UserGemLabel;
    /// <summary>
    /// CurrencyContainer and ItemContainer show the offered reward. Each haggle update hides both,
    /// and only ShowDealPanel shows one of them again.
    /// </summary>
    public Transform CurrencyContainer;
    public Transform ItemContainer;
    /// <summary>
    /// SelectionArea and ItemButton are the two drop targets wired up by OnRegisterListenerChanged.
    /// </summary>
    public Transform SelectionArea;
    public UISprite CurrencyIcon;
    public UISprite UserItemIcon;
    public UISprite RewardItemIcon;
    public UISprite StorageBackground;
    public UITexture DealBackground;
    public UITexture CharacterImage;

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var set = this.CreateBindingSet<SpecialWineDealerPanelView, SpecialWineDealerPanelViewModel>();

        // The local vs is reused for ShelfList below, so each list keeps its own source only
        // through its Source property.
        var vs = new Cirrious.MvvmCross.Binding.Unity.Views.MvxCollectionViewSource(this.SpecialWineStorageList);
        this.SpecialWineStorageList.Source = vs;
        set.Bind(vs).To(vm => vm.SpecialWineStorageList);

        // The StringFormat conversion with "{0}" turns the numeric coin and gem values into label
        // text.
        set.Bind(UserCoinLabel).To(vm => vm.UserDataObject.UserCoin).WithConversion(Converters.StringFormat, "{0}");
        set.Bind(UserGemLabel).To(vm => vm.UserDataObject.UserGem).WithConversion(Converters.StringFormat, "{0}");

        vs = new Cirrious.MvvmCross.Binding.Unity.Views.MvxCollectionViewSource(this.ShelfList);
        this.ShelfList.Source = vs;
        set.Bind(vs).To(vm => vm.ShelfList);

        set.Bind(CloseButton).To(vm => vm.CloseCommand);
        set.Bind(HaggleButton).To(vm => vm.HaggleCommand);
        set.Bind(DealButton).To(vm => vm.DealCommand);
        set.Bind(ItemButton).To(vm => vm.ItemClickCommand);

        // Apply runs after every Bind call so that all bindings in the set take effect together.
        set.Apply();

        // The subscriptions are weak, and AddDisposable ties them to the view's lifetime. The view
        // model therefore does not keep this view alive.
        this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.IsScrollable, this.OnIsScrollableChanged));
        this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.UpdateShelfGrid, this.OnUpdateShelfGridChanged));
        this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.SelectedItem, this.OnSelectedItemChanged));
        this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.IsSelected, this.OnSelectedItemIconChanged));
        this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.SpecialWineHaggleObject, this.OnHaggleObjectChanged));
        // These three handlers take no parameters, so lambdas adapt them to the property-changed
        // delegate signature.
        this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.IsFlash, (s, e) => this.OnFlashChanged()));
        this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.ItemIcon, (s, e) => this.OnItemIconChanged()));
        this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.RegisterListener, (s, e) => this.OnRegisterListenerChanged()));

        // Subscriptions fire only on later changes, so the handlers run once here to sync with the
        // initial state. OnCharacterChanged has no subscription and runs only here.
        // OnFlashChanged, OnItemIconChanged and OnUpdateShelfGridChanged wait for their first
        // change.
        this.OnIsScrollableChanged();
        this.OnHaggleObjectChanged();
        this.OnSelectedItemChanged();
        this.OnCharacterChanged();
        this.OnSelectedItemIconChanged();
        this.OnRegisterListenerChanged();
    }

    /// <summary>
    /// Each true notification adds one more handler to the drop, drag-over and drag-out events of
    /// both targets, and each false removes one. True and false must alternate to keep a single
    /// handler per event. Removing a handler that was never added does nothing.
    /// </summary>
    void OnRegisterListenerChanged()
    {
        if (this.ViewModel.RegisterListener == true)
        {
            UIEventListener.Get(this.SelectionArea.gameObject).onDrop += OnDrop;
            UIEventListener.Get(this.SelectionArea.gameObject).onDragOver += OnDragOver;
            UIEventListener.Get(this.SelectionArea.gameObject).onDragOut += OnDragOut;

            UIEventListener.Get(this.ItemButton.gameObject).onDrop += OnDrop;
            UIEventListener.Get(this.ItemButton.gameObject).onDragOver += OnDragOver;
            UIEventListener.Get(this.ItemButton.gameObject).onDragOut += OnDragOut;
        }
        else
        {
            UIEventListener.Get(this.SelectionArea.gameObject).onDrop -= OnDrop;
            UIEventListener.Get(this.SelectionArea.gameObject).onDragOver -= OnDragOver;
            UIEventListener.Get(this.SelectionArea.gameObject).onDragOut -= OnDragOut;

            UIEventListener.Get(this.ItemButton.gameObject).onDrop -= OnDrop;
            UIEventListener.Get(this.ItemButton.gameObject).onDragOver -= OnDragOver;
            UIEventListener.Get(this.ItemButton.gameObject).onDragOut -= OnDragOut;

        }
    }

    void OnItemIconChanged()
    {
        this.UserItemIcon.spriteName = this.ViewModel.ItemIcon;
    }

    /// <summary>
    /// Alpha is reset to 1 before both branches. When flashing, the icon fades from 1 to 0 in 0.5 s
    /// and back again, looping without end, so one full blink takes 1 s.
    /// </summary>
    void OnFlashChanged()
    {
        this.UserItemIcon.alpha = 1;

        if (this.ViewModel.IsFlash)
        {
            // The tween id is the icon itself, which lets DOTween.Kill(this.UserItemIcon) stop the
            // flash.
            DOTween.To(() => this.UserItemIcon.alpha, x => this.UserItemIcon.alpha = x, 0, 0.5f).SetEase(Ease.OutQuad).SetLoops(-1, LoopType.Yoyo).SetId(this.UserItemIcon);
        }
        else
        {
            DOTween.Kill(this.UserItemIcon);
        }
    }

    /// <summary>
    /// Only the deselected case is handled here. The selected case is handled by
    /// OnSelectedItemChanged when SelectedItem becomes non-null.
    /// </summary>
    void OnSelectedItemIconChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if (this.ViewModel.IsSelected == false)
        {
            this.ItemButton.gameObject.SetActive(false);
            this.UserItemIcon.spriteName = UI_Atlas.None;
            this.UserItemIcon.alpha = 0;

            this.DealButton.isEnabled = this.HaggleButton.isEnabled = false;

            this.CurrencyContainer.gameObject.SetActive(false);
            this.ItemContainer.gameObject.SetActive(false);

        }
    }

    void OnDragOut(GameObject go)
    {
        this.ViewModel.DragOutCommand.Execute(null);
    }

    void OnDragOver(GameObject go)
    {
        this.ViewModel.DragOverCommand.Execute(null);
    }

    /// <summary>
    /// GetComponentInParent searches the target and its ancestors. A drop on anything without a
    /// SpecialWineDealerElementView is ignored.
    /// </summary>
    void OnDrop(GameObject self, GameObject target)
    {
        var view = target.GetComponentInParent<SpecialWineDealerElementView>();
        if (view != null)
        {
            this.ViewModel.DropCommand.Execute(view.ViewModel);
        }
    }

    /// <summary>
    /// A null SelectedItem changes nothing here, because clearing the selection goes through the
    /// IsSelected false path. The icon fades to full alpha over 0.3 s.
    /// </summary>
    void OnSelectedItemChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if (this.ViewModel.SelectedItem != null)
        {
            this.ItemButton.gameObject.SetActive(true);
            this.ItemButton.isEnabled = true;
            this.UserItemIcon.spriteName = this.ViewModel.SelectedItem.IconPath;
            DOTween.To(() => this.UserItemIcon.alpha, x => this.UserItemIcon.alpha = x, 1, 0.3f);
            this.HaggleButton.isEnabled = true;
        }
    }

    void OnCharacterChanged()
    {
        if (this.ViewModel.UserCharacterObject != null)
        {
            // For example, a CharacterName of "Chef" shows "Chef'S OFFER".
            this.DealerNameLabel.text = this.ViewModel.UserCharacterObject.CharacterName + "'S OFFER";
        }
    }

    /// <summary>
    /// When no haggle object exists yet, the view model's Init is called and the panel is left
    /// untouched.
    /// </summary>
    void OnHaggleObjectChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if (this.ViewModel.SpecialWineHaggleObject == null)
        {
            this.ViewModel.Init();
            return;
        }

        // A looping currency shake still running from an earlier offer is stopped before the panel
        // is rebuilt.
        if (DOTween.IsTweening(this.CurrencyIcon))
        {
            DOTween.Kill(this.CurrencyIcon);
            this.CurrencyIcon.transform.localScale = Vector3.one;
        }

        this.CurrencyContainer.gameObject.SetActive(false);
        this.ItemContainer.gameObject.SetActive(false);

        this.ThoughtLabel.text = this.ViewModel.SpecialWineHaggleObject.BubbleText;

        // ActionType values not listed here, as well as "idle" and "deal", only leave the bubble
        // text set and both reward containers hidden. Button states stay as they were.
        switch (this.ViewModel.SpecialWineHaggleObject.ActionType)
        {
            case "idle":
                break;

            case "thinking":
                this.ItemButton.isEnabled = false;
                this.HaggleButton.isEnabled = false;
                this.DealButton.isEnabled = false;
                break;

            case "haggle":
                {
                    // This message asks the dialog character to loop the named animation, and
                    // "haggle_success" sends another one.
                    var message = new DialogCharacterAnimationMessage(this);
                    message.LoopAnimation = "Idle"; 
                    Publish(message);

                    this.ItemButton.isEnabled = false;
                    this.HaggleButton.isEnabled = false;
                    this.DealButton.isEnabled = false;
                }
                break;

            case "haggle_success":
                {
                    var message = new DialogCharacterAnimationMessage(this);
                    message.LoopAnimation = "RubbingHands"; 
                    Publish(message);

                    this.ShowDealPanel();
                }
                break;

            // Deal and haggle are disabled, and after a 2 s pause the panel closes through
            // CloseCommand. The sequence has no id, so the kill of CurrencyIcon tweens does not
            // stop it.
            case "haggle_fail":
                {
                    this.DealButton.isEnabled = this.HaggleButton.isEnabled = false;

                    var sequence = DOTween.Sequence();
                    sequence.AppendInterval(2.0f);
                    sequence.AppendCallback(delegate { this.ViewModel.CloseCommand.Execute(null); });
                    sequence.Play();
                }
                break;

            case "presentable":
                this.ShowDealPanel();
                break;

            case "deal":
                break;
        }
    }

    /// <summary>
    /// Item and haggle buttons are enabled first and the deal button last. The deal button is
    /// enabled whatever the RewardType is.
    /// </summary>
    void ShowDealPanel()
    {
        this.ItemButton.isEnabled = true;
        this.HaggleButton.isEnabled = true;

        // For example, RewardType "gem" with RewardGem 50 sets the label to "50", shows the
        // currency container and uses the sprite "gem". "item" shows only the item container. Any
        // other type shows no reward.
        switch (this.ViewModel.SpecialWineHaggleObject.RewardType)
        {
            case "coin":
                CurrencyLabel.text = this.ViewModel.SpecialWineHaggleObject.RewardCoin.ToString();
                break;

            case "gem":
                CurrencyLabel.text = this.ViewModel.SpecialWineHaggleObject.RewardGem.ToString();
                break;

            case "item":
                this.ItemContainer.gameObject.SetActive(true);
                this.RewardItemIcon.spriteName = this.ViewModel.SpecialWineHaggleObject.RewardItem.IconName;
                break;
        }

        if (this.ViewModel.SpecialWineHaggleObject.RewardType == "coin" || this.ViewModel.SpecialWineHaggleObject.RewardType == "gem")
        {
            this.CurrencyContainer.gameObject.SetActive(true);

            // The sprite name is the RewardType string itself, so the atlas must hold sprites
            // named "coin" and "gem".
            this.CurrencyIcon.spriteName = this.ViewModel.SpecialWineHaggleObject.RewardType;

            // A shake is started only if none is running, so a second looping sequence is never
            // stacked. Each loop is a 0.8 s shake plus a 2 s pause, which makes a 2.8 s cycle.
            if (!DOTween.IsTweening(this.CurrencyIcon))
            {
                var sequence = DOTween.Sequence();
                sequence.Append(this.CurrencyIcon.transform.DOShakeRotation(0.8f, 30, 10, 90));
                sequence.AppendInterval(2.0f);
                sequence.SetId(this.CurrencyIcon);
                sequence.SetLoops(-1);
                sequence.Play();
            }
        }

        this.DealButton.isEnabled = true;
    }

    void OnUpdateShelfGridChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // The grid is only ever enabled here, and the value of UpdateShelfGrid is never read.
        this.ShelfList.Grid.enabled = true;
    }

    void OnIsScrollableChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // The position is reset before enabling or disabling, so the content starts from its
        // origin either way.
        this.ScrollView.ResetPosition();
        this.ScrollView.enabled = this.ViewModel.IsScrollable;
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);
        // The character image starts transparent so that ViewDidAppear can fade it in.
        this.CharacterImage.alpha = 0;
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        // Gesture SendMessage is switched off on five camera components while the panel is shown.
        // ViewDidDisappear turns each back on.
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

        this.ViewModel.InitCommand.Execute(null);

        var dialogCharacterObject = this.ViewModel.UserDataService.GetDialogCharacterObject("Nico", "Idle");
        var message = new ShowDialogCharacterMessage(this);
        message.DialogCharacterObject = dialogCharacterObject;
        Publish(message);

        // Without render texture support, the image gets no texture and the fade-in shows nothing.
        this.CharacterImage.mainTexture = (SystemInfo.supportsRenderTextures) ? RenderTextureCameraController.Instance.GetOrCreateRenderTexture() : null;

        DOTween.To(() => this.CharacterImage.alpha, x => this.CharacterImage.alpha = x, 1, 0.3f)
              .SetDelay(0.2f) //let dialog character view initialized
              ;
    }

    public override void ViewWillDisappear(bool animated)
    {
        base.ViewWillDisappear(animated);

        // The render texture is destroyed only when the 0.3 s fade-out completes.
        DOTween.To(() => this.CharacterImage.alpha, x => this.CharacterImage.alpha = x, 0, 0.3f)
            .OnComplete(delegate { RenderTextureCameraController.Instance.DestroyRenderTexture(); })
            ;
    }

    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }

}
