/*
 * Displays the name of a requirement's item: once a data context arrives, ItemNameLabel is bound
 * to the view model's UserItemObject.ItemName through an MvvmCross binding set.
 */
using Cirrious.MvvmCross.Binding.BindingContext;

public class OrderBoardItemRequirementView : BaseItemElementView
{
    public UILabel ItemNameLabel;

    /// <summary>
    /// Same narrowing cast as the element view, so a view model of another type makes the getter
    /// throw.
    /// </summary>
    public new OrderBoardItemRequirementViewModel ViewModel
    {
        get
        {
            return (OrderBoardItemRequirementViewModel)base.ViewModel;
        }
        set
        {
            base.ViewModel = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        this.DelayBind(() =>
        {
            var bindingSet = this.CreateBindingSet<OrderBoardItemRequirementView, OrderBoardItemRequirementViewModel>();
            bindingSet.Bind(ItemNameLabel).To(vm => vm.UserItemObject.ItemName);
            bindingSet.Apply();
        });
    }
}
