/*
 * After the base view loads, creates a DialogCharacterSource over the collection view. It binds
 * the source's items to the view model's List and installs it as the collection view's source.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using UIKit;
using UnityEngine;

[MvxUnityView("Views/Avatar/DialogCharacterListView")]
public class DialogCharacterListView : BaseCollectionViewController<DialogCharacterListViewModel>
{
	public DialogCharacterSource Source;

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();
		// The new source is stored in the public Source field within the binding expression, so
		// the following line can assign it.
		this.CreateBindingSet<DialogCharacterListView, DialogCharacterListViewModel>().Bind<DialogCharacterSource>(Source = new DialogCharacterSource(CollectionView)).To((DialogCharacterListViewModel vm) => vm.List)
			.Apply();
		CollectionView.Source = Source;
	}
}
