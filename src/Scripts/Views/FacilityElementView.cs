/*
 * Runs a Unity list element for one facility event, built on NGUI widgets, MvvmCross bindings and
 * DOTween tweens. It binds the item icon and a remaining-time label, and redraws itself when the
 * view model's facility event or display type changes. It fills a grid of material slots with
 * held/required counts. On press and drag it animates an arrow panel and a material panel. Every
 * tween is tagged with the panel it drives as its DOTween id, so `DOTween.Kill(panel)` stops any
 * earlier animation before a new one starts.
 */
using System;
using Cirrious.MvvmCross.Binding.BindingContext;
using BrineTor;
using UnityEngine;
using Cirrious.CrossCore.WeakSubscription;
using DG.Tweening;
using Cirrious.CrossCore.Converters;

public class FacilityElementView : BaseItemElementView
{
    public UISprite DragItemIcon;
    public UIPanel MaterialPanel;
    public UIGrid MaterialGrid;
    public UILabel MaterialInfoLabel;
    public UIPanel ArrowPanel;
    public Transform ArrowContainer;
    public UILabel RemainTimeLabel;
    IDisposable _Disposable;

    /// <summary>
    /// Hides the base property with a typed view; the cast throws if the base holds a different
    /// view model type.
    /// </summary>
    public new FacilityElementViewModel ViewModel
    { 
        get { return (FacilityElementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    public UISprite RequirementStructureIcon;

    public UIToggle ItemBackgroundToggle;

    protected override void Awake()
    {
        base.Awake();
        // MvvmCross runs this callback once a data context exists, so ViewModel can be read safely
        // inside it.
        this.DelayBind(()=>
        {
            var bindingSet = this.CreateBindingSet<FacilityElementView, FacilityElementViewModel>();
            bindingSet.Bind(ItemIcon).To(vm => vm.UserItemObject.IconName);
            bindingSet.Bind(RemainTimeLabel).To(vm => vm.FacilityEventObject.Period).WithConversion(Converters.TimerText);
            bindingSet.Apply();

            // Property-change subscriptions are stored through AddDisposable; ClearDisposables in
            // OnFacilityEventObjectChanged can later dispose them.
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.FacilityEventObject,
                (s, e) =>
                {
                    OnFacilityEventObjectChanged();
                }));

            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EventDisplayType,
                (s, e) =>
                {
                    OnItemCraftDisplayTypeChanged();
                }));
            // Called once directly so the first state is drawn without waiting for a change
            // notification.
            OnFacilityEventObjectChanged();
            OnItemCraftDisplayTypeChanged();

            // Both panels start invisible; the press and drag tweens fade them in.
            MaterialPanel.alpha = 0;
            ArrowPanel.alpha = 0;

            ItemBackgroundToggle.gameObject.SetActive(ViewModel.ParentViewModel.UserStructureObject.IsAnimalType);
        });

        // The press handler is attached in Awake itself, not deferred with the bindings.
        UIEventListener.Get(ItemButton.gameObject).onPress += OnPress;

    }

    void OnItemCraftDisplayTypeChanged()
    {
        var craftDisplayType = ViewModel.EventDisplayType;

        switch (craftDisplayType)
        {
            case EventDisplayType.Normal:
                {
                   
                    // Animal-type structures keep the base info behaviour, and all other
                    // structures override it.
                    if (ViewModel.ParentViewModel.UserStructureObject.IsAnimalType)
                    {
                        IsOverrideInfoBehavior = false;
                    }
                    else
                    {
                        IsOverrideInfoBehavior = true;
                    }
                    // Removing before adding keeps repeated Normal notifications from stacking
                    // duplicate drag handlers; removing a handler that is not attached is
                    // harmless.
                    UIEventListener.Get(ItemButton.gameObject).onDragStart -= OnDragStart;
                    UIEventListener.Get(ItemButton.gameObject).onDragEnd -= OnDragEnd;
                    UIEventListener.Get(ItemButton.gameObject).onDrag -= OnDrag;
                    UIEventListener.Get(ItemButton.gameObject).onDragStart += OnDragStart;
                    UIEventListener.Get(ItemButton.gameObject).onDragEnd += OnDragEnd;
                    UIEventListener.Get(ItemButton.gameObject).onDrag += OnDrag;
                }
                break;
            case EventDisplayType.Grey:
                {
                    // Grey tints both icons and disables the drag component.
                    DragItemIcon.color = ItemIcon.color = Color.grey;
                    ItemButton.GetComponent<ItemElementDragDropItem>().enabled = false;
                }
                break;
            case EventDisplayType.Disable:
                {
                    // Disable hides the whole element.
                    gameObject.SetActive(false);
                    ItemButton.GetComponent<ItemElementDragDropItem>().enabled = false;
                }
                break;
        }
    }

    void OnFacilityEventObjectChanged()
    {
        var vm = ViewModel;
        // With no event, disposes the registered subscriptions and returns without touching any
        // widget.
        if (vm.FacilityEventObject == null)
        {
            ClearDisposables();
            return;
        }

        RequirementStructureIcon.spriteName = vm.RequirementStructureIcon;

        var itemIconName = "";
        if (!vm.ParentViewModel.UserStructureObject.IsAnimalType)
        {
            itemIconName = vm.FacilityEventObject.IconPath;
        }
        else
        {
            // Animal-type structures show the icon of the first requirement entry for this event
            // instead of the event's own icon.
            itemIconName = vm.UserDataService.GetItemRequirementList("event", vm.FacilityEventObject.FacilityEventId, 0)[0].UserItemObject.IconName;
        }

        ItemIcon.spriteName = DragItemIcon.spriteName = itemIconName;

        MaterialInfoLabel.text = vm.FacilityEventObject.EventName;

        var childs = MaterialGrid.GetChildList();

        // The toggle starts on and turns off if any requirement is short; for example, 3 held of 5
        // required gives "3/5" and switches it off.
        ItemBackgroundToggle.Set(true);
        for (int i = 0; i < childs.Count; i++)
        {
            // Same as i < Count; with 4 grid children and 2 requirements, children 0 and 1 are
            // filled and 2 and 3 are hidden.
            if (i <= vm.ItemRequirementObjectList.Count - 1)
            {
                childs[i].gameObject.SetActive(true);
                childs[i].GetComponentInChildren<UISprite>().spriteName = vm.ItemRequirementObjectList[i].UserItemObject.IconPath;
                var label = childs[i].GetComponentInChildren<UILabel>();
                label.text = string.Format("{0}/{1}", vm.ItemRequirementObjectList[i].UserItemObject.Quantity.ToString(), vm.ItemRequirementObjectList[i].RequireQuantity.ToString());
                Converters.LabelColor.Convert(label, null, null, null);


                if (vm.ItemRequirementObjectList[i].UserItemObject.Quantity < vm.ItemRequirementObjectList[i].RequireQuantity)
                {
                    ItemBackgroundToggle.Set(false);
                }
            }
            else
            {
                childs[i].gameObject.SetActive(false);
            }
        }
    }

    void OnPress(GameObject gameobject, bool isPressed)
    {
        // Normal items animate locally with no hide delay; other display types only forward the
        // press state to PressCommand.
        if (ViewModel.EventDisplayType == EventDisplayType.Normal)
        {
            OnPressShowAndDisableAfterFewSecond(gameobject, isPressed, 0f);
        }
        else
        {
            ViewModel.PressCommand.Execute(isPressed);
        }

        // Every object tagged ArrowContainer in the scene shrinks to zero scale while pressed and
        // returns to unit scale on release.
        var allArrowContainer = GameObject.FindGameObjectsWithTag("ArrowContainer");
        foreach (var item in allArrowContainer)
        {
            item.transform.localScale =(!isPressed) ?  new Vector3(1, 1, 1):new Vector3(0, 0, 0);
        }
    }

    void OnPressShowAndDisableAfterFewSecond(GameObject gameObject, bool isPressed, float sec = 1f)
    {
        if (ViewModel.ParentViewModel.UserStructureObject.IsAnimalType)
        {
            return;
        }

        // The icon grows to 1.3 while held and shrinks back to 1 over half a second.
        DragItemIcon.transform.DOScale(isPressed ? 1.3f : 1f, .5f);
        DOTween.Kill(ArrowPanel);
        if (isPressed)
        {
            ArrowPanel.alpha = 0;
            // The arrow is reset to 50 degrees, then fades in while turning to -30 over 0.8 s.
            // After a 1 s pause it restarts, looping until killed by its ArrowPanel id.
            ArrowContainer.localRotation = Quaternion.Euler(new Vector3(0, 0, 50));
            Sequence s = DOTween.Sequence().SetId(ArrowPanel);

            s.Insert(0, DOTween.To(() =>
            {
                return ArrowPanel.alpha;
            }, x =>
            {
                ArrowPanel.alpha = x;
            }, 1f, 0.8f));
            s.Insert(0, ArrowContainer.DOLocalRotate(new Vector3(0, 0, -30), 0.8f, RotateMode.FastBeyond360));
            s.AppendInterval(1f);
            s.SetLoops(-1, LoopType.Restart);
            s.Play();


            // The material panel fades in and scales to 1 at the same time.
            DOTween.Kill(MaterialPanel);
            s = DOTween.Sequence();
            s.Insert(0, DOTween.To(() =>
            {
                return MaterialPanel.alpha;
            }, x =>
            {
                MaterialPanel.alpha = x;
            }, 1f, 0.8f));
            s.Insert(0, MaterialPanel.transform.DOScale(Vector3.one, .3f).SetEase(Ease.OutQuad));
            s.SetId(MaterialPanel).Play();
        }
        else
        {
            DOTween.Kill(MaterialPanel);

            DOTween.To(() =>
            {
                return ArrowPanel.alpha;
            }, x =>
            {
                ArrowPanel.alpha = x;
            }, 0, 0.8f);

            // Both tweens are inserted at `sec`, so with the 0 passed from OnPress the fade starts
            // at once, while the default of 1 would wait a second. The panel expands to 2x while
            // fading out over 0.3 s.
            var s = DOTween.Sequence();
            s.Insert(sec, MaterialPanel.transform.DOScale(new Vector3(2, 2, 1), .3f).SetEase(Ease.OutQuad));
            s.Insert(sec, DOTween.To(() =>
            {
                return MaterialPanel.alpha;
            }, x =>
            {
                MaterialPanel.alpha = x;
            }, 0, .3f));
            
            s.SetId(MaterialPanel).Play();
        }
    }

    void OnDragStart(GameObject gameObject)
    {
        // The drag-start command runs first, then both panel animations are stopped, the arrows
        // are hidden and the icon is made half transparent.
        ViewModel.DragStartCommand.Execute(null);

        DOTween.Kill(ArrowPanel);
        DOTween.Kill(MaterialPanel);

        ArrowPanel.alpha = 0;
        ItemIcon.alpha = .5f;

        // Animal-type structures never show the material panel.
        if (ViewModel.ParentViewModel.UserStructureObject.IsAnimalType)
        {
            return;
        }

        var sq = DOTween.Sequence();
        sq.Insert(0, MaterialPanel.transform.DOScale(Vector3.one, .3f).SetEase(Ease.OutQuad));
        sq.Insert(0, DOTween.To(() =>
          {
              return MaterialPanel.alpha;
          }, x =>
          {
              MaterialPanel.alpha = x;
          }, 1f, .3f).SetId(MaterialPanel));
        sq.SetId(MaterialPanel).Play();
    }
    void OnDragEnd(GameObject gameObject)
    {
        ViewModel.DragEndCommand.Execute(null);

        ItemIcon.alpha = 1;
        // The button slides back to its local origin over 0.3 s after being dropped.
        ItemButton.transform.DOLocalMove(Vector3.zero, 0.3F).SetEase(Ease.OutQuad);

        DOTween.Kill(MaterialPanel);

        if (ViewModel.ParentViewModel.UserStructureObject.IsAnimalType)
        {
            return;
        }

        // Same expand-and-fade exit as a release, without the delay.
        MaterialPanel.transform.DOScale(new Vector3(2, 2, 1), 0.3F).SetEase(Ease.OutQuad);
        DOTween.To(() =>
        {
            return MaterialPanel.alpha;
        }, x =>
        {
            MaterialPanel.alpha = x;
        }, 0, .3f).SetId(MaterialPanel);
    }

    void OnDrag(GameObject gameObject, Vector2 delta)
    {
    }
}
