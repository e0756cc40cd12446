/*
 * Adds a wine item button to the factory popover after the base setup. The button runs
 * PerformActionCommand, and its game object is active only while UserWineItemObject is not null,
 * through the NotNull converter.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class SpecialWineFactoryPopoverView : StructurePopoverView {

	public UIButton WineItemButton;

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind(() =>
			{
				var set = this.CreateBindingSet<SpecialWineFactoryPopoverView, SpecialWineFactoryViewModel>();
				set.Bind(WineItemButton).To(vm => vm.PerformActionCommand);
				set.Bind(WineItemButton.gameObject).To(vm => vm.UserWineItemObject).WithConversion(Converters.NotNull);
				set.Apply();
			});
	}
}
