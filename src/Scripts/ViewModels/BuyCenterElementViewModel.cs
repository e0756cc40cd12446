/*
 * Wraps one purchasable product for display. A click on ClickCommand passes this element back
 * through OnBuyProductDelegate, which the owning panel sets when it builds the product list.
 */
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;

public delegate void OnBuyProductDelegate(BaseViewModel vm);

public class BuyCenterElementViewModel : BaseViewModel
{
	public OnBuyProductDelegate OnBuyProductDelegate;

	public BuyCenterElementViewModel ()
	{
	}

	private IapProductObject _IAPProductObject;
	public IapProductObject IapProductObject {
		get {
			return _IAPProductObject;
		}
		set {
			_IAPProductObject = value;
			RaisePropertyChanged(() => IapProductObject);
		}
	}
	
	private ICommand _ClickCommand;
	public ICommand ClickCommand {
		get {
			return _ClickCommand ?? (_ClickCommand = new MvxCommand (DoClick));
		}
	}
	private void DoClick ()
	{
		// With no callback assigned, a click is simply ignored.
		if (OnBuyProductDelegate != null)
			OnBuyProductDelegate(this);
	}
}
