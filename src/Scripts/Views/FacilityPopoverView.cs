/*
 * Popover with a reward button and icon. Awake binds the button's command, and binds its
 * visibility to the structure's event-finished flag. RegisterDisposables weakly subscribes to
 * IsEventFinish and runs the handler once, so the state is right before any change arrives. The
 * handler shows the button only when an event object exists and the structure's action type is
 * "idle", and it picks a coin or gem sprite from the event's earn type.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;

    public class FacilityPopoverView : StructurePopoverView
    {
        public UIButton RewardButton;
        public UISprite RewardIcon;

        protected override void Awake()
        {
            base.Awake();

            this.DelayBind(() => {
                var set = this.CreateBindingSet<FacilityPopoverView, FacilityViewModel>();

                set.Bind(RewardButton).To(vm => vm.PerformActionCommand);
                set.Bind(RewardButton.gameObject).To(vm => vm.UserStructureObject.IsEventFinish).WithConversion(Converters.EqualTo, true);

                set.Apply();
            });
        }

        public override void RegisterDisposables()
        {
            base.RegisterDisposables();

            AddDisposable(((FacilityViewModel)ViewModel).WeakSubscribe(() => ((FacilityViewModel)ViewModel).IsEventFinish, OnFacilityEventObjectChanged));

            OnFacilityEventObjectChanged();
        }

        private void OnFacilityEventObjectChanged(object sender = null, PropertyChangedEventArgs e = null)
        {
            var facilityObject = ((FacilityViewModel)ViewModel).UserStructureObject;

            // Earn types other than coin or gem leave the icon's current sprite unchanged.
            if (facilityObject.FacilityEventObject != null && facilityObject.ActionType == "idle")
            {
                var earnType = facilityObject.FacilityEventObject.EarnType;

				switch (earnType)
				{
				case "coin":
					RewardIcon.spriteName = UI_Atlas.Coin;
					break;
				case "gem":
					RewardIcon.spriteName = UI_Atlas.Gem;
					break;
				}

                RewardButton.gameObject.SetActive(true);
            }
            else
            {
				RewardButton.gameObject.SetActive(false);
            }
        }
    }
