/*
 * Popover that shows up to four item icons, a "more" marker and a button bound to the action
 * command. Awake shows each icon only when its item object is non-null, shows the button when
 * there is at least one item, and shows the marker when there are more than four.
 * RegisterDisposables weakly subscribes to UserFactoryItemCount and calls the handler once. The
 * handler moves the button according to the item count and starts a looping pulse on the first
 * icon.
 */
using System;
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;

    public class FactoryPopoverView : StructurePopoverView
	{
        public UIButton FactoryItemButton;
        public UISprite ItemIcon1;
        public UISprite ItemIcon2;
        public UISprite ItemIcon3;
        public UISprite ItemIcon4;
        public GameObject MoreIcon;

        /// <summary>
        /// Structure names treated as tall: IsShortFactory returns false for these, so they keep
        /// their current button height.
        /// </summary>
        private string[] TallFactoryNames = {"Windmill", "Feed Maker"};

        protected override void Awake()
		{
			base.Awake();

			this.DelayBind(() => {
				var set = this.CreateBindingSet<FactoryPopoverView, FactoryViewModel>();

				set.Bind(FactoryItemButton).To(vm => vm.PerformActionCommand);
				set.Bind(FactoryItemButton.gameObject).To(vm => vm.UserFactoryItemCount).WithConversion(Converters.GreaterThan, 0);
				set.Bind(ItemIcon1).To(vm => vm.FactoryItemObject1.IconName);
				set.Bind(ItemIcon1.gameObject).To(vm => vm.FactoryItemObject1).WithConversion(Converters.NotNull);
				set.Bind(ItemIcon2).To(vm => vm.FactoryItemObject2.IconName);
				set.Bind(ItemIcon2.gameObject).To(vm => vm.FactoryItemObject2).WithConversion(Converters.NotNull);
				set.Bind(ItemIcon3).To(vm => vm.FactoryItemObject3.IconName);
				set.Bind(ItemIcon3.gameObject).To(vm => vm.FactoryItemObject3).WithConversion(Converters.NotNull);
				set.Bind(ItemIcon4).To(vm => vm.FactoryItemObject4.IconName);
				set.Bind(ItemIcon4.gameObject).To(vm => vm.FactoryItemObject4).WithConversion(Converters.NotNull);
                set.Bind(MoreIcon).To(vm => vm.UserFactoryItemCount).WithConversion(Converters.GreaterThan, 4);

                set.Apply();

                // Animal-type structures get a fixed button position here, and the count handler
                // never moves them.
                if(ViewModel.UserStructureObject.IsAnimalType)
                {
			        FactoryItemButton.transform.localPosition = new Vector3(20, 0, 0);
                }
            });
		}

        public override void RegisterDisposables()
        {
            base.RegisterDisposables();

            AddDisposable(((FactoryViewModel)ViewModel).WeakSubscribe(() => ((FactoryViewModel)ViewModel).UserFactoryItemCount, OnUserFactoryItemCountChanged));

            OnUserFactoryItemCountChanged();
        }

        private void OnUserFactoryItemCountChanged(object sender = null, PropertyChangedEventArgs e = null)
        {
            // The count is capped at four to match the four icon slots.
            int itemCount = Math.Min(((FactoryViewModel)TargetView.ViewModel).UserFactoryItemCount, 4);

            if(!ViewModel.UserStructureObject.IsAnimalType)
            {
                // Short factories reset the button's y to 0, while tall ones keep their existing
                // y.
                float y = IsShortFactory()? 0 : FactoryItemButton.transform.localPosition.y;
                // x moves left five units per item: 0 items gives 20, 2 gives 10, and 4 or more
                // gives 0.
                FactoryItemButton.transform.localPosition = new Vector3(20 - itemCount * 5, y, 0);
            }

            if (((FactoryViewModel)ViewModel).FactoryItemObject1 != null)
            {
                // The tween id is the icon itself, so later count changes don't start a second
                // pulse on top of the first.
                if (!DOTween.IsTweening(ItemIcon1))
                {
                    ItemIcon1.transform.DOScale(1.2f, 0.7f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetId(ItemIcon1);
                }
            }
        }

        private bool IsShortFactory()
        {
            for (int i = 0; i < TallFactoryNames.Length; i++)
            {
                if (ViewModel.UserStructureObject.StructureName == TallFactoryNames[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
