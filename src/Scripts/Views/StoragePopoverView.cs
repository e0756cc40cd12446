/*
 * Once bound, the storage popover passes "RepairStorage1" to the user data service's
 * CheckStartTutorial.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class StoragePopoverView : StructurePopoverView {


	protected override void Awake()
	{
		base.Awake();

		this.DelayBind (() => 
			{
				this.ViewModel.UserDataService.CheckStartTutorial("RepairStorage1");
			});

	}
}
