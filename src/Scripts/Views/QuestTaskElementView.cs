/*
 * List element that shows a quest task's item name; the label binding waits in DelayBind until a
 * QuestTaskElementViewModel is set as the data context, then binds.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;


public class QuestTaskElementView : BaseItemElementView
{
	public UILabel ItemNameLabel;

	public new QuestTaskElementViewModel ViewModel
	{
		get 
		{
			return (QuestTaskElementViewModel)base.ViewModel; 
		}
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind(() => {
			var bindSet = this.CreateBindingSet<QuestTaskElementView, QuestTaskElementViewModel>();
			bindSet.Bind (ItemNameLabel).To (vm => vm.UserItemObject.ItemName);
			bindSet.Apply ();
		});
	}
}
