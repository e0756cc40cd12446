/*
 * Treasure box popover that shows the icon of the item required for removal, bound from the view
 * model, in place of the base progress icon. It extends the base UI refresh with matching dimming
 * and an item-spend animation.
 */
using EvdaFen.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using UnityEngine;

public class TreasureBoxPopoverView : StructurePopoverView
{
    public UISprite RemoveItemIcon;
    

    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();

        this.DelayBind(delegate
        {
            var set = this.CreateBindingSet<TreasureBoxPopoverView, TreasureBoxViewModel>();

            set.Bind(RemoveItemIcon).To(vm => vm.RemoveItemObject.UserItemObject.IconName);

            set.Apply();

            // The icon swap runs after binding, so the removal item's icon replaces the progress
            // icon.
            RemoveItemIcon.gameObject.SetActive(true);
            ProgressIcon.gameObject.SetActive(false);
        });
    }

    protected override void UpdatePopoverUI()
    {
        base.UpdatePopoverUI();

        if (ViewModel.UserStructureObject.IsWaitingWorker)
        {
            RemoveItemIcon.alpha = ViewModel.UserStructureObject.WorkerUserCharacterId != 0 ? 1f : 0.7f;
        }
        // On each refresh while the action is "remove" and a positive quantity is required, one
        // item icon is animated as spent, 65 units below the follow anchor.
        if(ViewModel.UserStructureObject.ActionType == "remove" &&
            (ViewModel as TreasureBoxViewModel).RemoveItemObject.RequireQuantity > 0)
        {
            Cirrious.CrossCore.Mvx.Resolve<BrineTor.InteractEffect.InteractEffect>().
                SpendItemEffect(Follow.transform,
                                new Vector3(0, -65, 0),
                                (ViewModel as TreasureBoxViewModel).RemoveItemObject.UserItemObject.IconName,
                                1,
                                null);
        }
    }

    #endregion
}
