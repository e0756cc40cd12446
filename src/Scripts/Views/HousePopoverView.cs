/*
 * Popover whose collect button runs the action command and is shown only while
 * FinishedAchievementCount is above zero. Once the bindings are applied, it asks the user data
 * service to check the RepairHouse1 tutorial.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

    public class HousePopoverView : StructurePopoverView
	{
		public UIButton CollectButton;
		protected override void Awake()
		{
			base.Awake();

			this.DelayBind(() => {
				var set = this.CreateBindingSet<HousePopoverView, HouseViewModel>();

				set.Bind(CollectButton).To(vm => vm.PerformActionCommand);
				set.Bind(CollectButton.gameObject).To(vm => vm.FinishedAchievementCount).WithConversion(Converters.GreaterThan, 0);

				set.Apply();
				ViewModel.UserDataService.CheckStartTutorial("RepairHouse1");
			});
		}
	}
