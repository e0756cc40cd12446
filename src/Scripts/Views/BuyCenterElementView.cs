/*
 * Fills one product row from its view model. When the delayed binding runs, the buy button is
 * bound to the row's click command, and the product's icon, name, bonus, amount and cost are
 * copied into the widgets once. The labels are not bound, so the values shown are the ones read at
 * that moment.
 */
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using UIKit;
using UnityEngine;
using SkeletonAnimation = Spine.Unity.SkeletonAnimation;

public class BuyCenterElementView : BaseElementView
{
    public UILabel NameLabel;
    public UILabel AmountLabel;
    public UILabel CostLabel;
    public UILabel DiscountLabel;
    public UISprite Icon;

    public UIButton BuyButton;

    public Transform DiscountContainer;

    /// <summary>
    /// Typed view of the base view model. The explicit cast throws if a view model of another type
    /// has been assigned.
    /// </summary>
    public BuyCenterElementViewModel ViewModel
    {
        get { return (BuyCenterElementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        // Init runs inside the delayed block because it reads ViewModel, and ViewModel is only
        // available once the binding context arrives.
        this.DelayBind(() =>
        {
            var set = this.CreateBindingSet<BuyCenterElementView, BuyCenterElementViewModel>();

            set.Bind(BuyButton).To(vm => vm.ClickCommand);

            set.Apply();
            Init();
        });
    }

    private void Init()
    {
        Icon.spriteName = ViewModel.IapProductObject.IconPath;
        NameLabel.text = ViewModel.IapProductObject.Description;

        // The discount container shows only when Bonus is non-empty. For example, a Bonus of ""
        // hides it, and the label below is still written.
        NGUITools.SetActive(DiscountContainer.gameObject, !string.IsNullOrEmpty(ViewModel.IapProductObject.Bonus));

        DiscountLabel.text = string.Format("{0}", ViewModel.IapProductObject.Bonus);
        // An Amount of 5 becomes "x5", and a PurchaseCost of 3 becomes "$3".
        AmountLabel.text =  string.Format("x{0}", ViewModel.IapProductObject.Amount.ToString());
        CostLabel.text = string.Format("${0}", ViewModel.IapProductObject.PurchaseCost.ToString());
    }
}
