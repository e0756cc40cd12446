/*
 * List element that shows a quest item's name; the label binding waits in DelayBind until a
 * QuestElementViewModel is set as the data context, then binds.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;


public class QuestElementView : BaseItemElementView
{
	public UILabel ItemNameLabel;

	public new QuestElementViewModel ViewModel
	{
		get 
		{
			return (QuestElementViewModel)base.ViewModel; 
		}
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind(() => {
			var bindSet = this.CreateBindingSet<QuestElementView, QuestElementViewModel>();
			bindSet.Bind (ItemNameLabel).To (vm => vm.UserItemObject.ItemName);
			bindSet.Apply ();
		});
	}
}
