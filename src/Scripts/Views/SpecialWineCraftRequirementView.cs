/*
 * Shows one required item for a special wine craft: its icon, a quantity such as "0/1", an
 * optional tag, and a drag handle. After the data context arrives, four view-model properties are
 * watched and the handlers run once to sync the view. Pressing the handle enlarges it and the item
 * icon, and starts a looping arrow hint. Starting a drag hides the arrow, dims the icon and runs
 * DragStartCommand. Ending a drag snaps the handle back, restores the icon and runs
 * DragEndCommand. EnableTween switches a separate scale tweener on or off.
 */
using System;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;
using EvdaFen;
using BrineTor.ViewModels;
using UnityEngine;

public class SpecialWineCraftRequirementView : BaseItemElementView
{
    public UIDragDropItem DragItem;
    public UISprite DragItemIcon;
    private Vector3 _dragStartPosition;
    public UISprite ArrowIcon;
    public UISprite ItemTag;

    public Transform ArrowContainer;
    private IDisposable _Disposable;
    public UITweener ScaleTween;

    /// <summary>
    /// Typed view of the base ViewModel; the cast throws if the base holds another type.
    /// </summary>
    new public SpecialWineCraftRequirementViewModel ViewModel
    {
        get { return (SpecialWineCraftRequirementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        // Deferred until a data context exists, so ViewModel is not null inside the block.
        this.DelayBind(() =>
        {
            var bindingSet = this.CreateBindingSet<SpecialWineCraftRequirementView, SpecialWineCraftRequirementViewModel>();
            bindingSet.Apply();

        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsDragDropEnable, (s, e) => OnDragDropChanged()));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserItemObject, (s, e) => OnItemObjectChanged()));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ItemQuantity, (s, e) => OnItemQuantityChanged()));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EnableTween, (s, e) => OnEnableTweenChanged()));

        // ShowItemTag is read once and has no subscription. The arrow starts invisible. ScaleTween
        // starts disabled whatever EnableTween holds, and only a later EnableTween change event
        // turns it on.
        OnItemObjectChanged();
        OnDragDropChanged();
        OnItemObjectChanged();
            ItemTag.gameObject.SetActive(ViewModel.ShowItemTag);
        OnItemQuantityChanged();
        ArrowIcon.alpha = 0;
            ScaleTween.enabled = false;
        });
    }

    private void OnEnableTweenChanged()
    {
        if (ViewModel.EnableTween)
        {
            ScaleTween.enabled = true;
        }
        else
        {
            ScaleTween.enabled = false;
            // A disabled UITweener stays where it stopped, so the drag icon's scale is reset to 1
            // by hand.
            DragItemIcon.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    private void OnItemQuantityChanged()
    {
        // The shown requirement is always out of one; for example, a quantity of 0 shows "0/1".
        ItemQuantityLabel.text = ViewModel.ItemQuantity + "/1";
    }

    private void OnItemObjectChanged()
    {
        string spriteName;
        if (ViewModel.UserItemObject == null)
        {
            // With no item, both icons use the UI_Atlas.None sprite; otherwise both use the item's
            // icon, so the drag copy always matches the slot.
            DragItemIcon.spriteName = ItemIcon.spriteName = spriteName = UI_Atlas.None;
        }
        else
        {
            DragItemIcon.spriteName = ItemIcon.spriteName = spriteName = ViewModel.UserItemObject.IconName;
        }
    }

    private void OnDragDropChanged()
    {
        // Turns the drag component on or off and attaches or detaches the press and drag handlers
        // to match; ItemButton is shown only while dragging is allowed.
        DragItem.enabled = ViewModel.IsDragDropEnable;
        if (ViewModel.IsDragDropEnable)
        {
            UIEventListener.Get(DragItem.gameObject).onPress += OnPress;
            UIEventListener.Get(DragItem.gameObject).onDragStart += OnDragStart;
            UIEventListener.Get(DragItem.gameObject).onDragEnd += OnDragEnd;
            NGUITools.SetActive(ItemButton.gameObject, true);
        }
        else
        {
            UIEventListener.Get(DragItem.gameObject).onPress -= OnPress;
            UIEventListener.Get(DragItem.gameObject).onDragStart -= OnDragStart;
            UIEventListener.Get(DragItem.gameObject).onDragEnd -= OnDragEnd;
            NGUITools.SetActive(ItemButton.gameObject, false);
        }
    }

    private void CheckCanCraft()
    {
    }

    private void OnPress(GameObject gameObject, bool isPressed)
    {
        // Press scales both the pressed object and ItemIcon to 1.3 over 0.5 s; release scales them
        // back to 1.0.
        gameObject.transform.DOScale(!isPressed ? 1.0f : 1.3f, 0.5f);
        ItemIcon.transform.DOScale(!isPressed ? 1.0f : 1.3f, 0.5f);
        // Stops the arrow sequence by its id before a new one starts or the arrow fades, so
        // looping sequences don't stack.
        DOTween.Kill(ArrowIcon, false);
        if (isPressed)
        {
            ArrowIcon.alpha = 0;
            // Each cycle fades the arrow in and swings its container from 50° to -30° in parallel
            // over 0.8 s, then waits 1 s: a 1.8 s loop that restarts forever.
            ArrowContainer.localRotation = Quaternion.Euler(new Vector3(0,0,50));
            var sequence = DOTween.Sequence();
            sequence.SetId(ArrowIcon);
            sequence.Insert(0.0f, DOTween.To(() => ArrowIcon.alpha, x => ArrowIcon.alpha = x, 1.0f, 0.8f));
            sequence.Insert(0.0f, ArrowContainer.DOLocalRotate(new Vector3(0, 0, -30), 0.8f, RotateMode.FastBeyond360));
            sequence.AppendInterval(1.0f);
            sequence.SetLoops(-1, LoopType.Restart);
            sequence.Play();
        }
        else
        {
            // Release fades the arrow out over 0.8 s.
            DOTween.To(() => ArrowIcon.alpha, x => ArrowIcon.alpha = x, 0.0f, 0.8f);
        }
    }

    private void OnDragStart(GameObject gameObject)
    {
        // Stops the hint and hides the arrow at once, then shows the item icon at half alpha while
        // it is being dragged.
        DOTween.Kill(ArrowIcon, false);
        ArrowIcon.alpha = 0;
        ItemIcon.alpha = 0.5f;
        ViewModel.DragStartCommand.Execute(null);
    }

    private void OnDragEnd(GameObject gameObject)
    {
        // Returns the drag handle to its parent's origin and restores full icon alpha before
        // telling the view model the drag has ended.
        DragItem.transform.localPosition = Vector3.zero;
        ItemIcon.alpha = 1;
        ViewModel.DragEndCommand.Execute(null);
    }
}
