/*
 * Presenter that builds modal navigation controllers. Its modal navigation controller override
 * returns the base implementation's controller unchanged.
 */
using UIKit;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Unity.Platform;
using Cirrious.MvvmCross.Unity.Views.Presenters;

public class BaseViewPresenter : MvxModalTabBarNavSupportUnityViewPresenter
{
	public BaseViewPresenter (IMvxApplicationDelegate applicationDelegate) : base(applicationDelegate)
	{
       
    }

	override protected UINavigationController CreateModalNavigationController ()
	{
		var navigationController = base.CreateModalNavigationController ();

		return navigationController;
	}
	
}
