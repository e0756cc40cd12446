/*
 * Abstract popover over a structure that mirrors its view model's action state: a progress button
 * and bar while an action runs, an action button once it finishes, and a dimmed icon while a
 * worker is awaited. Once binding is ready, RegisterDisposables weakly subscribes to structure and
 * view-model properties. Their handlers recompute the progress start and end times and call
 * UpdatePopoverUI to choose which buttons show. Update fills the bar every frame from those two
 * times. Clicks are forwarded to the list view as a synthetic OnFingerTap, and changes to the
 * effect properties play text, earn and spend animations through InteractEffect.
 */
using EvdaFen;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using System;
using System.ComponentModel;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using DG.Tweening;
using UnityEngine;
using BrineTor.InteractEffect;

public abstract class StructurePopoverView : BaseView<UserStructureViewModel>
{
    public UIButton ActionButton;
    public UIButton ProgressButton;
    public UISprite ProgressIcon;
    public UISprite ProgressBackground;
    public UISlider ProgressBar;
    public UISprite ActionIcon;
    public UISprite ActionBackground;

    /// <summary>
    /// Game-time bounds of the running action. UpdateProgressTime sets them and Update reads them
    /// every frame. When no timed action is running they keep their previous values.
    /// </summary>
    private float _startProgressTime = 0;
    private float _endProgressTime = 0;

    private UIFollow _Follow;
    private InteractEffect _InteractEffect;

    /// <summary>
    /// Blocks overlapping text pop-ups. The pop-up's completion callback clears it.
    /// </summary>
    private bool _showingTextPopUp;

    public UIFollow Follow
    {
        get
        {
            // The first access looks up the UIFollow among the children and caches it for later
            // calls.
            if (_Follow == null)
            {
                _Follow = GetComponentInChildren<UIFollow>();
            }

            return _Follow;
        }
    }

    public InteractEffect InteractEffect
    {
        get
        {
            if (_InteractEffect == null)
            {
                // Resolved from the Mvx container on first use and cached.
                _InteractEffect = Cirrious.CrossCore.Mvx.Resolve<InteractEffect>();
            }

            return _InteractEffect;
        }
    }

    /// <summary>
    /// OnStructureClick and UpdatePopoverUI dereference TargetView, and OnStructureClick also uses
    /// ListView, so both must be assigned before clicks or state changes arrive.
    /// </summary>
    public StructureView TargetView { get; set; }
    public UserStructureListView ListView { get; set; }

    protected StructurePopoverView() : base() { }

    protected override void Awake()
    {
        base.Awake();

        // These handlers are added in Awake and removed again in OnDestroy.
        UIEventListener.Get(ActionButton.gameObject).onClick += OnStructureClick;
        UIEventListener.Get(ProgressButton.gameObject).onClick += OnProgressButtonClick;

        // DelayBind defers the subscriptions until the binding context has its data, because every
        // subscription reads ViewModel.
        this.DelayBind(delegate
        {
            RegisterDisposables();
        });
    }

    public override void RegisterDisposables()
    {
        base.RegisterDisposables();

        // Each weak subscription is handed to AddDisposable, which ties its lifetime to the view's
        // disposables.
        AddDisposable(ViewModel.UserStructureObject.WeakSubscribe(() => ViewModel.UserStructureObject.ResumeGameRefreshTime, OnResumeGameRefreshTimeChanged));
        AddDisposable(ViewModel.UserStructureObject.WeakSubscribe(() => ViewModel.UserStructureObject.ActionType, OnActionTypeChanged));
        AddDisposable(ViewModel.UserStructureObject.WeakSubscribe(() => ViewModel.UserStructureObject.RemainActionTime, OnRemainActionTimeChanged));
        AddDisposable(ViewModel.UserStructureObject.WeakSubscribe(() => ViewModel.UserStructureObject.IsWaitingWorker, OnIsWaitingWorkerChanged));
        AddDisposable(ViewModel.UserStructureObject.WeakSubscribe(() => ViewModel.UserStructureObject.WorkerUserCharacterId, OnWorkerUserCharacterIdChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EffectPopUpText, OnTextPopUpEffectChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EarnEffectAmount, OnEarnEffectAmountChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SpendEffectAmount, OnSpendEffectAmountChanged));

        // This first pass makes the popover show the current state before any property change
        // fires.
        UpdateProgressTime();

        UpdatePopoverUI();
    }
  
    protected override void OnDestroy()
    {
        // A destroyed Unity object compares equal to null, so the guards skip unhooking buttons
        // that are already gone during teardown.
        if (ActionButton != null && ActionButton.gameObject != null)
        {
            UIEventListener.Get(ActionButton.gameObject).onClick -= OnStructureClick;
        }

        if (ProgressButton != null && ProgressButton.gameObject != null)
        {
            UIEventListener.Get(ProgressButton.gameObject).onClick -= OnProgressButtonClick;
        }

        base.OnDestroy();
    }

    private void OnStructureClick(GameObject go)
    {
        // Tapping the popover is routed through the list view's normal tap handling, as if the
        // structure itself had been tapped.
        TapGesture data = new TapGesture();
        data.Selection = TargetView.gameObject;
        ListView.SendMessage("OnFingerTap", data);
    }

    private void OnProgressButtonClick(GameObject go)
    {
        // This is to avoid conflict with the event handler in UserStructureListView.cs that also listens to OnFingerTap
        if (ViewModel.ShowPopoverWhenHighlight)
        {
            return;
        }

        OnStructureClick(go);
    }


    protected void OnResumeGameRefreshTimeChanged(object sender, PropertyChangedEventArgs e)
    {
        UpdateProgressTime();
        UpdatePopoverUI();
    }

    protected void OnActionTypeChanged(object sender, PropertyChangedEventArgs e)
    {
        UpdateProgressTime();
        UpdatePopoverUI();
    }

    protected void OnRemainActionTimeChanged(object sender, PropertyChangedEventArgs e)
    {
        // The bar's countdown is drawn by Update every frame, so the buttons only need to switch
        // when the timer reaches zero.
        if(ViewModel.UserStructureObject.RemainActionTime == 0)
        {
            UpdatePopoverUI();
        }
    }

    protected void OnIsWaitingWorkerChanged(object sender, PropertyChangedEventArgs e)
    {
        UpdatePopoverUI();
    }

    protected void OnWorkerUserCharacterIdChanged(object sender, PropertyChangedEventArgs e)
    {
        UpdatePopoverUI();
    }

    protected void UpdateProgressTime()
    {
        // Example: with game time 1000, 30 remaining, 120 total and an offset of 5, start =
        // 1000+30-120 = 910 and end = 1000+30-5 = 1025. At time 1000 the bar reads 90/115 ≈ 0.78.
        // The offset makes the bar reach 1 before the action's timer ends.
        if (ViewModel.ShowActionProgress && ViewModel.UserStructureObject.RemainActionTime > 0 && ViewModel.UserStructureObject.TotalActionTime > 0)
        {
            _startProgressTime = GameTime.CurrentGameTime + ViewModel.UserStructureObject.RemainActionTime - ViewModel.UserStructureObject.TotalActionTime;
            _endProgressTime = GameTime.CurrentGameTime + ViewModel.UserStructureObject.RemainActionTime - ViewModel.UserDataService.GetProgressTimeOffset();
        }
    }
            
    protected virtual void UpdatePopoverUI()
    {
        // Three states. When waiting for a worker, the bar is empty and the progress button is
        // shown at alpha 0.7 until a nonzero worker id is assigned.
        if (ViewModel.UserStructureObject.IsWaitingWorker)
        {
            ProgressBar.value = 0;
            ProgressIcon.spriteName = ViewModel.ActionIcon;
            ProgressButton.gameObject.SetActive(true);

            ProgressIcon.alpha = ViewModel.UserStructureObject.WorkerUserCharacterId != 0 ? 1f : 0.7f;
            ProgressBackground.alpha = ViewModel.UserStructureObject.WorkerUserCharacterId != 0 ? 1f : 0.7f;
        }
        else if (ViewModel.ShowActionProgress)
        {
            // While the timer runs, only the progress button shows. At zero, only the action
            // button shows. During a "cooldown" action, both are hidden.
            bool showAction = ViewModel.UserStructureObject.RemainActionTime == 0 && ViewModel.UserStructureObject.ActionType != "cooldown";
            ProgressButton.gameObject.SetActive(ViewModel.UserStructureObject.RemainActionTime > 0 && ViewModel.UserStructureObject.ActionType != "cooldown");
            ActionButton.gameObject.SetActive(showAction);
            ProgressIcon.spriteName = ViewModel.ActionIcon;

            if(showAction && ActionBackground != null && ActionIcon != null)
            {
                // Infinite yoyo tweens pulse the scale up to 1.2 and back over 0.7 seconds each
                // way. Every refresh that lands in this case starts a new pair.
                ActionBackground.transform.DOScale(1.2f, 0.7f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                ActionIcon.transform.DOScale(1.2f, 0.7f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else
        {
            // Idle state: the bar is empty and both buttons are hidden.
            ProgressBar.value = 0;
            ProgressIcon.spriteName = ViewModel.ActionIcon;

            ProgressButton.gameObject.SetActive(false);
            ActionButton.gameObject.SetActive(false);
        }

        // Every branch ends by removing the highlight from the target structure.
        TargetView.UnhighlightSelf();
    }

    public void Update()
    {
        if (ViewModel != null && ViewModel.UserStructureObject != null && ViewModel.ShowActionProgress && !ViewModel.InWorkerQueue)
        {
            // Math.Min caps the value at 1, because the offset end time can pass before the
            // action's timer does. While the structure is in the worker queue, the bar keeps its
            // last value.
            ProgressBar.value = (float)Math.Min((GameTime.CurrentGameTime - _startProgressTime) / (_endProgressTime - _startProgressTime), 1f);
        }
    }

    private void OnTextPopUpEffectChanged(object sender, PropertyChangedEventArgs e)
    {
        if(!_showingTextPopUp)
        {
            _showingTextPopUp = true;
            // The pop-up starts 5 units below the follow anchor and carries the current
            // EffectPopUpText.
            InteractEffect.TextPopUpEffect(Follow.transform, Vector3.down * 5, ViewModel.EffectPopUpText, delegate
            {
                _showingTextPopUp = false;
            });
        }
    }

    private void OnEarnEffectAmountChanged(object sender, PropertyChangedEventArgs e)
    {
        // Obstacles and treasure boxes launch the earn effect from their world position, shifted
        // by (-1, 0, -1). Other structures launch it from the follow anchor, 20 units down. Coin
        // and gem effects use no offset in either case.
        if(ViewModel.UserStructureObject.StructureType == "obstacle" || ViewModel.UserStructureObject.StructureType == "treasure_box")
        {
            Vector3 effectOffset = new Vector3(-1, 0, -1);
            if(ViewModel.EffectType == "coin" || ViewModel.EffectType == "gem")
            {
                effectOffset = Vector3.zero;
            }
            
            InteractEffect.EarnEffect(ViewModel.UserStructureObject.Position + effectOffset,
                                        ViewModel.EffectType,
                                        ViewModel.EarnEffectAmount,
                                        null);
        }
        else
        {
            Vector3 effectOffset = Vector3.down * 20;
            if (ViewModel.EffectType == "coin" || ViewModel.EffectType == "gem")
            {
                effectOffset = Vector3.zero;
            }
            InteractEffect.EarnEffect(Follow.transform,
                                    effectOffset,
                                    ViewModel.EffectType,
                                    ViewModel.EarnEffectAmount,
                                    null);
        }
    }

    private void OnSpendEffectAmountChanged(object sender, PropertyChangedEventArgs e)
    {
        // The spend effect always starts at the follow anchor with no offset.
        InteractEffect.SpendEffect(Follow.transform,
                                    Vector3.zero,
                                    ViewModel.EffectType,
                                    ViewModel.SpendEffectAmount,
                                    null);
    }
}
