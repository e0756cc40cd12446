/*
 * Shows one entry in a build panel, either a structure or a character, and lets the player run its
 * buy command or drag it out to start placing it. Once binding is ready, Awake wires the button,
 * the drag events and weak view-model subscriptions. Nearly every change leads into
 * RefreshElementContent, which sets labels, icons, visibility and DOTween scale pulses for the
 * element's type. It then calls UpdateRequirement to fill the cost and material slots. A drag that
 * moves far enough to the right finishes a pending build tutorial and runs the pre-build and close
 * commands. Objects tagged as arrow containers stay hidden while a drag is in progress.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;
using UnityEngine;
using BrineTor.Models;
using System;
using Cirrious.MvvmCross.Binding;
using static Converters;

/// <summary>
///   This module provide proporties/functionality bind to BuildElementView
/// </summary>
public class BuildElementView : BaseElementView<BuildElementViewModel>
{
    /// <summary>
    /// World-space drag origin, recorded only when the dragged object's parent has a
    /// UIDragDropRoot. OnDrag measures horizontal movement from here.
    /// </summary>
    private Vector3 _dragStartPosition;

    public UIButton ClickButton;
    public UIDragDropItem DragItem;

    public UILabel NameLabel;
    public UILabel CostLabel;
    public UILabel QuantityLabel;
    public UILabel DescriptionLabel;
    public UISprite StructureIcon;
    public UISprite CharacterIcon;
    public UISprite CurrencyIcon;
    public Transform CurrencyContainer;
    public Transform MaterialContainer;
    public UILabel Amount;

    public UIGrid MaterialGrid;
    public GameObject RequirementContainer;

    public GameObject StructureContainer;
    public GameObject CharacterContainer;

    public GameObject LockedIcon;
    public GameObject PurchasedIcon;
    public GameObject NewIcon;

    public UIGrid RequireGrid;

    protected override void Awake()
    {
        base.Awake();

        // DelayBind defers this block until binding can happen, so ViewModel is read only inside
        // it.
        this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<BuildElementView, BuildElementViewModel>();
                set.Bind(ClickButton).To(vm => vm.BuyCommand);
                set.Apply();

                // Handle drag and drop
                UIEventListener.Get(this.DragItem.gameObject).onDragStart += OnDragStart;
                UIEventListener.Get(this.DragItem.gameObject).onDrag += OnDrag;
                UIEventListener.Get(this.DragItem.gameObject).onDragEnd += OnDragEnd;

                // Weak subscriptions keep the view model from holding a strong reference to this
                // view. Each one is handed to AddDisposable.
                AddDisposable(
                    ViewModel.WeakSubscribe(() => ViewModel.ElementType,
                        OnElementTypeChanged));

                // Only the status object that is present gets subscriptions. The switch in
                // RefreshElementContent reads just one of them per element type.
                if (ViewModel.StructureStatusObject != null)
                {
                    AddDisposable(
                        ViewModel.StructureStatusObject.WeakSubscribe(() => ViewModel.StructureStatusObject.LevelLocked,
                            OnLevelLockedChanged));

                    AddDisposable(
                        ViewModel.StructureStatusObject.WeakSubscribe(() => ViewModel.StructureStatusObject.StructureCount,
                            OnStructureCountChanged));

                    AddDisposable(
                        ViewModel.StructureStatusObject.WeakSubscribe(() => ViewModel.StructureStatusObject.StructureMaxCount,
                            OnStructureMaxCountChanged));
                }

                if (ViewModel.CharacterStatusObject != null)
                {
                    AddDisposable(
                        ViewModel.CharacterStatusObject.WeakSubscribe(() => ViewModel.CharacterStatusObject.Purchased,
                            OnPurchasedChanged));

                    AddDisposable(
                        ViewModel.CharacterStatusObject.WeakSubscribe(() => ViewModel.CharacterStatusObject.LevelLocked,
                            OnLevelLockedChanged));
                }

                // A change to bought items only affects costs and material slots, so its handler
                // calls UpdateRequirement instead of a full refresh.
                AddDisposable(
                    ViewModel.WeakSubscribe(() => ViewModel.IsAllItemBought,
                       OnBoughtItemChanged));

                RefreshElementContent();
            });
    }

    /// <summary>
    /// These handlers ignore which property changed and redraw the whole element.
    /// </summary>
    private void OnLevelLockedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        RefreshElementContent();
    }

    private void OnStructureCountChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        RefreshElementContent();
    }

    private void OnStructureMaxCountChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        RefreshElementContent();
    }

    private void OnElementTypeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        RefreshElementContent();
    }

    private void OnPurchasedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        RefreshElementContent();
    }

    private void OnBoughtItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        UpdateRequirement();
    }

    private void RefreshElementContent()
    {
        // canBuy becomes true only in the structure branch, when the structure is owned or at its
        // maximum count. It then suppresses the new badge, the drag and the looping pulse.
        var canBuy = false;
        switch (ViewModel.ElementType)
        {
            case BuildElementViewModel.BuildElementType.Structure:
                NameLabel.text = ViewModel.StructureStatusObject.StructureName;
                StructureIcon.spriteName = ViewModel.StructureStatusObject.IconName;
                // A locked element's icon is dimmed to 30% grey.
                StructureIcon.color = ViewModel.StructureStatusObject.LevelLocked == false
                    ? Color.white
                    : new Color(0.3f, 0.3f, 0.3f);
                LockedIcon.SetActive(ViewModel.StructureStatusObject.LevelLocked && !canBuy);

                // Arrow
                DragArrowBehaviour.Resign(DragItem.gameObject);
                if (!ViewModel.StructureStatusObject.LevelLocked && ViewModel.UserDataService.IsInitTutorialFinished())
                {
                    DragArrowBehaviour.Register(DragItem.gameObject, new Vector2(20.0f, 0.0f));
                }

                RequirementContainer.SetActive(!ViewModel.StructureStatusObject.LevelLocked);
                PurchasedIcon.SetActive(!ViewModel.StructureStatusObject.LevelLocked);
                QuantityLabel.gameObject.SetActive(!ViewModel.StructureStatusObject.LevelLocked);
                // Shows built against maximum, e.g. 2 built of 5 gives "2/5".
                QuantityLabel.text = string.Format("{0}/{1}", ViewModel.StructureStatusObject.StructureCount,
                    ViewModel.StructureStatusObject.StructureMaxCount);
                LabelColor.Convert(QuantityLabel, null, null, null).ToString();

                // && binds tighter than ||, so this reads: owned, OR (count equals max AND max >
                // 0). A max of 0 with count 0 therefore does not count as full.
                if (ViewModel.HasUserStructure() || ViewModel.StructureStatusObject.StructureCount == ViewModel.StructureStatusObject.StructureMaxCount && ViewModel.StructureStatusObject.StructureMaxCount > 0)
                {
                    PurchasedIcon.SetActive(true);
                    RequirementContainer.SetActive(false);
                    // Any running pulse is found by its id (the icon) and killed before the icon
                    // eases back to scale 1 over 0.5 s, so the endless yoyo does not keep running.
                    if (DOTween.IsTweening(StructureIcon))
                        DOTween.Kill(StructureIcon);
                    StructureIcon.transform.DOScale(1f, 0.5f).SetEase(Ease.Linear).SetId(StructureIcon);
                    canBuy = true;
                }
                else
                {
                    PurchasedIcon.SetActive(false);
                }

                // The new badge appears only when none are built, the level is unlocked and the
                // structure is neither owned nor full.
                if (ViewModel.StructureStatusObject.StructureCount == 0 && !ViewModel.StructureStatusObject.LevelLocked && !canBuy)
                {
                    NewIcon.SetActive(true);
                }
                else
                {
                    NewIcon.SetActive(false);
                }
                // Dragging stays on only while unlocked, below the maximum and not owned. With
                // count 3 and max 3, the drag item is disabled.
                DragItem.enabled = !ViewModel.StructureStatusObject.LevelLocked &&
                                   (ViewModel.StructureStatusObject.StructureCount <
                                    ViewModel.StructureStatusObject.StructureMaxCount) && !canBuy;
                StructureContainer.SetActive(true);
                CharacterContainer.SetActive(false);
                DescriptionLabel.color = new Color(0.35f,0.1f,0f,1f);
                if (ViewModel.StructureStatusObject.LevelLocked)
                {
                    DescriptionLabel.text = "Reach Level " + ViewModel.StructureStatusObject.UnlockLevel;
                }
                else
                {
                    DescriptionLabel.text = ViewModel.StructureStatusObject.Description;

                    // Endless yoyo between the current scale and 1.1 over 0.8 s. The icon is used
                    // as the tween id, so a later refresh can kill it.
                    if (!canBuy)
                        StructureIcon.transform
                            .DOScale(1.1f, 0.8f)
                            .SetEase(Ease.Linear)
                            .SetLoops(-1, LoopType.Yoyo)
                            .SetId(StructureIcon);
                }
                break;

            case BuildElementViewModel.BuildElementType.Character:
                NameLabel.text = ViewModel.CharacterStatusObject.CharacterName;
                CharacterIcon.spriteName = ViewModel.CharacterStatusObject.IconName;
                CharacterIcon.color = ViewModel.CharacterStatusObject.LevelLocked == false
                    ? Color.white
                    : new Color(0.3f, 0.3f, 0.3f);
                // For characters, Purchased and LevelLocked drive everything. The buy button and
                // requirements show only when the character is unlocked and not yet purchased.
                LockedIcon.SetActive(ViewModel.CharacterStatusObject.LevelLocked && !ViewModel.CharacterStatusObject.Purchased);
                PurchasedIcon.SetActive(ViewModel.CharacterStatusObject.Purchased);
                RequirementContainer.SetActive(!ViewModel.CharacterStatusObject.LevelLocked &&
                                               !ViewModel.CharacterStatusObject.Purchased);
                ClickButton.gameObject.SetActive(!ViewModel.CharacterStatusObject.LevelLocked &&
                                                 !ViewModel.CharacterStatusObject.Purchased);
                StructureContainer.SetActive(false);
                CharacterContainer.SetActive(true);
                DescriptionLabel.color =Color.yellow;
                // Purchased is checked before LevelLocked, so a purchased character never shows
                // the unlock-level text.
                if (ViewModel.CharacterStatusObject.Purchased)
                {
                    DescriptionLabel.text = "On your farm";
                    if (DOTween.IsTweening(CharacterIcon))
                        DOTween.Kill(CharacterIcon);
                    CharacterIcon.transform.DOScale(1f, 0.5f).SetEase(Ease.Linear).SetId(CharacterIcon);
                    NewIcon.SetActive(false);
                }
                else if (ViewModel.CharacterStatusObject.LevelLocked)
                {
                    DescriptionLabel.text = "Reach Level " + ViewModel.CharacterStatusObject.UnlockLevel;
                    NewIcon.SetActive(false);
                }
                else
                {
                    DescriptionLabel.text = ViewModel.CharacterStatusObject.Description;
                    CharacterIcon.transform
                        .DOScale(1.1f, 0.8f)
                        .SetEase(Ease.Linear)
                        .SetLoops(-1, LoopType.Yoyo)
                        .SetId(CharacterIcon);
                    NewIcon.SetActive(true);
                }
                break;
        }

        UpdateRequirement();
    }

    private void UpdateRequirement()
    {
        // Both containers start hidden, and each is shown again only if it has something to
        // display.
        MaterialContainer.gameObject.SetActive(false);
        CurrencyContainer.gameObject.SetActive(false);

        // Coin cost is shown in preference to gem cost. With coin 0 and gem 5, the label shows "5"
        // with the gem sprite. When both are positive, only the coin cost appears.
        if (ViewModel.RequireCoin + ViewModel.RequireGem > 0)
        {
            CurrencyContainer.gameObject.SetActive(true);
            if (ViewModel.RequireCoin > 0)
            {
                CostLabel.text = ViewModel.RequireCoin.ToString();
                CurrencyIcon.spriteName = "coin";
            }
            else if (ViewModel.RequireGem > 0)
            {
                CostLabel.text = ViewModel.RequireGem.ToString();
                CurrencyIcon.spriteName = "gem";
            }
        }

        // The grid's existing slots are reused rather than created. Slot i shows requirement i,
        // and leftover slots are hidden. With 4 slots and 2 requirements, the last two slots are
        // deactivated.
        if (ViewModel.ItemRequirementList.Count > 0)
        {
            var i = 0;
            foreach (Transform t in MaterialGrid.transform)
            {
                if (i > ViewModel.ItemRequirementList.Count - 1)
                {
                    t.gameObject.SetActive(false);
                    continue;
                }

                t.gameObject.SetActive(true);
                // update icon and quantity
                var iSprite = t.GetComponentsInChildren<UISprite>(true)[0];
                iSprite.spriteName = ViewModel.ItemRequirementList[i].UserItemObject.IconPath;
                var iLabel = t.GetComponentsInChildren<UILabel>(true)[0];
                // Owned against required, e.g. owning 1 of 3 needed shows "1/3".
                iLabel.text = string.Format("{0}/{1}", ViewModel.ItemRequirementList[i].UserItemObject.Quantity,
                    ViewModel.ItemRequirementList[i].RequireQuantity);
                LabelColor.Convert(iLabel, null, null, null);

                var item = ViewModel.ItemRequirementList[i].UserItemObject;
                // Registers the slot's first collider object for item info. The structure icon
                // name is passed only when StructureIconPath is not null; otherwise an empty
                // string is passed.
                ItemInfoBehaviour.Register(t.gameObject.GetComponentsInChildren<BoxCollider>(true)[0].gameObject,
                    item.ItemType, string.Empty, item.StructureIconPath == null ? string.Empty : item.StructureIconName);

                i++;
            }

            MaterialContainer.gameObject.SetActive(true);
            // repositionNow asks the UIGrid to lay out its active children again after slots were
            // shown or hidden.
            MaterialGrid.repositionNow = true;
        }
        // RequireGrid is laid out again every time, because the currency and material containers
        // may have changed visibility.
        RequireGrid.repositionNow = true;
    }

    /// <summary>
    /// Unregisters item info from every material slot before base cleanup, matching the Register
    /// calls made in UpdateRequirement.
    /// </summary>
    protected override void OnDestroy()
    {
        if (this.MaterialGrid.transform != null)
        {
            foreach (Transform t in this.MaterialGrid.transform)
            {
                ItemInfoBehaviour.Resign(t.gameObject.GetComponentsInChildren<BoxCollider>(true)[0].gameObject);
            }
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Records the drag origin only under a UIDragDropRoot, scales every arrow container to zero to
    /// hide it, and logs the tutorial statistic.
    /// </summary>
    private void OnDragStart(GameObject gameObject)
    {
        if (gameObject.transform.parent.GetComponent<UIDragDropRoot>() != null)
            _dragStartPosition = gameObject.transform.position;

        var arrows = GameObject.FindGameObjectsWithTag("ArrowContainer");
        foreach (var arrow in arrows)
        {
            arrow.transform.localScale = new Vector3(0, 0, 0);
        }

        // Save user statistics
        ViewModel.LogTutorialStatistic();
    }

    private void OnDrag(GameObject gameObject, Vector2 delta)
    {
        // Without a UIDragDropRoot parent, no origin is compared and the drag does nothing here.
        if (gameObject.transform.parent.GetComponent<UIDragDropRoot>() == null)
            return;

        // Only rightward movement of at least 0.1 world units triggers a build. Leftward or purely
        // vertical movement is ignored.
        if ((gameObject.transform.position - _dragStartPosition).x >= 0.1f)
        {
            // While BuildServingSpotPanel1 is unfinished, the first started tutorial is finished,
            // checked in this order. Only one tutorial is finished per trigger.
            if (!ViewModel.UserDataService.IsTutorialFinished("BuildServingSpotPanel1"))
            {
                if (ViewModel.UserDataService.IsTutorialStarted("BuildPanel1"))
                {
                    ViewModel.UserDataService.FinishTutorial("BuildPanel1");
                }
                else if (ViewModel.UserDataService.IsTutorialStarted("BuildChickenPanel1"))
                {
                    ViewModel.UserDataService.FinishTutorial("BuildChickenPanel1");
                }
                else if (ViewModel.UserDataService.IsTutorialStarted("BuildServingSpotPanel1"))
                {
                    ViewModel.UserDataService.FinishTutorial("BuildServingSpotPanel1");
                }
            }
            // The origin and drag item are reset before the commands run, so the element returns
            // to its slot. PreBuildCommand runs before CloseCommand.
            _dragStartPosition = Vector3.zero;
            DragItem.StopDragging(gameObject);
            DragItem.transform.localPosition = Vector3.zero;

            ViewModel.PreBuildCommand.Execute(null);
            ViewModel.CloseCommand.Execute(null);
        }
    }

    /// <summary>
    /// Runs after every drag, including one OnDrag already ended. It stops the drag, returns the
    /// item to its origin and restores arrow containers to full scale.
    /// </summary>
    private void OnDragEnd(GameObject gameObject)
    {
        DragItem.StopDragging(gameObject);
        DragItem.transform.localPosition = Vector3.zero;
        var arrows = GameObject.FindGameObjectsWithTag("ArrowContainer");
        foreach (var arrow in arrows)
        {
            arrow.transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
