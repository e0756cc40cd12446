/*
 * Shows one order-board requirement slot: an "owned/required" quantity label, a ready icon, item
 * and structure icons, and an info button registration. Once a data context is bound, it
 * subscribes weakly to view-model properties and to the owned item's Quantity, and copies each
 * change into the UI widgets. Position, scale and collecting state drive the movable container and
 * the visibility of the widgets. It first reports the container's start position through
 * InitCommand, then renders once, because the subscriptions only react to later changes.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using System.ComponentModel;
using UnityEngine;
using Cirrious.CrossCore.WeakSubscription;

public class OrderBoardItemElementView : BaseItemElementView
{
    public UISprite ItemReadyIcon;

    public GameObject MoveContainer;

    public UISprite ItemRequirementStructureIcon;
    /// <summary>
    /// Narrows the base ViewModel to the order-board type; the getter's cast throws if a view model
    /// of another type was assigned.
    /// </summary>
    public new OrderBoardItemElementViewModel ViewModel
    {
        get
        {
            return (OrderBoardItemElementViewModel)base.ViewModel;
        }
        set
        {
            base.ViewModel = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // DelayBind runs this block once a data context is available, so ViewModel is set inside
        // it.
        this.DelayBind(() =>
        {
            var bindingSet = this.CreateBindingSet<OrderBoardItemElementView, OrderBoardItemElementViewModel>();

            bindingSet.Apply();

            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserOrderBoardItemObject, OnUserOrderBoardItemObjectChanged));
            // Subscribes on the nested item object itself, so quantity changes refresh the count
            // text and the ready icon.
            AddDisposable(ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.WeakSubscribe(() => ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.Quantity, OnUserOrderBoardItemObjectChanged));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.MovePositionX, MoveToX));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsCollecting, OnIsCollectingChanged));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.InitPosition, InitPosition));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.MovePositionY, MoveToY));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.Scale, ScaleTo));

            // Initial push, since none of the subscriptions above fire until a value changes.
            InitPosition();
            OnUserOrderBoardItemObjectChanged();
        });
    }



    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void OnIsCollectingChanged(object sender, PropertyChangedEventArgs e)
    {
        // Info registration is dropped on every collecting change, in either direction; only
        // OnUserOrderBoardItemObjectChanged registers it again.
        ItemInfoBehaviour.Resign(ItemButton.gameObject);

        if(ViewModel.IsCollecting)
        {
            ItemReadyIcon.gameObject.SetActive(false);
            ItemQuantityLabel.gameObject.SetActive(false);

            ItemButton.gameObject.SetActive(false);
        }
        else
        {
            ItemReadyIcon.gameObject.SetActive(true);
            ItemQuantityLabel.gameObject.SetActive(true);

            ItemButton.gameObject.SetActive(true);
        }
    }

    private void OnUserOrderBoardItemObjectChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Example: owned 3 and required 5 give "3/5", and the ready icon stays hidden; owned 5 or
        // more shows it.
        ItemQuantityLabel.text = string.Format("{0}/{1}",
            ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.Quantity,
            ViewModel.UserOrderBoardItemObject.ItemRequirementObject.RequireQuantity);
        Converters.LabelColor.Convert(ItemQuantityLabel, null, null, null).ToString();
        ItemReadyIcon.gameObject.SetActive(ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.Quantity >= ViewModel.UserOrderBoardItemObject.ItemRequirementObject.RequireQuantity);

        ItemIcon.spriteName = ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.IconName;
        ViewModel.UpdateEnoughItemCommand.Execute(ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject);
        // InfoText is read only after UpdateEnoughItemCommand has run.
        InfoLabel.text = ViewModel.InfoText;
        // Items of type "expansion" get no structure sprite; the chosen sprite name is also passed
        // to the info registration below.
        ItemRequirementStructureIcon.spriteName = ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemType == "expansion" ? UI_Atlas.None : ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.StructureIconName;
        ItemInfoBehaviour.Register(ItemButton.gameObject,
            ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.ItemType,
            ViewModel.UserOrderBoardItemObject.ItemRequirementObject.UserItemObject.CraftPeriod.ToString(),
            ItemRequirementStructureIcon.spriteName,
            true);
    }

    /// <summary>
    /// The default arguments let this run both as a property-changed handler and as a direct call.
    /// </summary>
    private void InitPosition(object sender = null, PropertyChangedEventArgs e = null)
    {
        // The cast to Vector2 drops the z component of the world position.
        ViewModel.InitCommand.Execute((Vector2)MoveContainer.transform.position);
    }

    private void MoveToX(object sender, PropertyChangedEventArgs e)
    {
        // Only x changes; y and z are kept, so X and Y moves update independently.
        MoveContainer.transform.position = new Vector3(ViewModel.MovePositionX, MoveContainer.transform.position.y, MoveContainer.transform.position.z);
    }

    private void MoveToY(object sender, PropertyChangedEventArgs e)
    {
        MoveContainer.transform.position = new Vector3(MoveContainer.transform.position.x, ViewModel.MovePositionY, MoveContainer.transform.position.z);
    }

    private void ScaleTo(object sender, PropertyChangedEventArgs e)
    {
        // Applies the single Scale value to all three axes.
        MoveContainer.transform.localScale = new Vector3(ViewModel.Scale, ViewModel.Scale, ViewModel.Scale);
    }
}
