/*
 * Character popover that pops a desire button in and out at random intervals while the action type
 * is "order" and the view model reports special wine. Weak subscriptions to both values recompute
 * the state. FixedUpdate counts down physics steps and, at zero, toggles the button with DOTween
 * scale animations. Clicking the button forwards a tap on the target view to the list view.
 */
using System;
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;
using BrineTor.Models;
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;

    public class SpecialWineDealerPopoverView : CharacterPopoverView
	{	
		public UIButton ItemDesireButton;
		/// <summary>
		/// Fixed steps left until the next toggle, computed as seconds times steps per second: a
		/// 0.02 s step and 10 s gives 500.
		/// </summary>
		private int _itemDesireCountDown;

		protected override void Awake()
		{
			base.Awake();

			UIEventListener.Get(ItemDesireButton.gameObject).onClick += OnCharacterClick;

			this.DelayBind(() =>
			{
				// The subscriptions need the bound view model, so they are registered inside
				// DelayBind.
				RegisterDisposables();
			});
		}

		public override void RegisterDisposables()
		{
			base.RegisterDisposables();

			AddDisposable (ViewModel.UserCharacterObject.WeakSubscribe (() => ViewModel.UserCharacterObject.ActionType, OnActionTypeChanged));
			AddDisposable (ViewModel.WeakSubscribe (() => ((SpecialWineDealerViewModel) ViewModel).HasSpecialWine, OnHasSpecialWineChanged));

			UpdateItemDesireButton();
		}

		protected void OnActionTypeChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateItemDesireButton();
		}

		protected void OnHasSpecialWineChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateItemDesireButton();
		}

		private void UpdateItemDesireButton()
		{
			if (ViewModel.UserCharacterObject.ActionType == "order" && ((SpecialWineDealerViewModel)ViewModel).HasSpecialWine)
			{
				// Only seeds an initial delay of 6 to 15 seconds, and leaves the button as it is
				// until the countdown ends.
				_itemDesireCountDown = (int)((1f / Time.fixedDeltaTime) * UnityEngine.Random.RandomRange(6, 16));
			}
			else
			{
				ItemDesireButton.gameObject.SetActive(false);
			}
		}

		private void OnCharacterClick(GameObject go)
		{
			TapGesture tapGesture = new TapGesture();
			tapGesture.Selection = TargetView.gameObject;
			ListView.SendMessage("OnFingerTap", tapGesture);
		}

		protected override void OnDestroy()
		{
			UIEventListener.Get(ItemDesireButton.gameObject).onClick -= OnCharacterClick;

			base.OnDestroy();
		}

		public void FixedUpdate()
		{
			if (ViewModel.UserCharacterObject.ActionType == "order" && ((SpecialWineDealerViewModel)ViewModel).HasSpecialWine)
			{
				if (_itemDesireCountDown > 0)
				{
					--_itemDesireCountDown;
				}

				// At zero a visible button shrinks, hides and waits 8 to 15 s, while a hidden one
				// grows in and stays for 4 to 6 s.
				if (_itemDesireCountDown == 0)
				{
					if (ItemDesireButton.gameObject.activeSelf)
					{
						ItemDesireButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

						ItemDesireButton.transform.DOScale(0.1f, 0.4f).OnComplete(() => {
							ItemDesireButton.gameObject.SetActive(false);
						});

						_itemDesireCountDown = (int)((1f / Time.fixedDeltaTime) * UnityEngine.Random.RandomRange(8, 16));
					}
					else
					{
						ItemDesireButton.gameObject.SetActive(true);
						ItemDesireButton.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

						ItemDesireButton.transform.DOScale(0.8f, 0.8f);

						_itemDesireCountDown = (int)((1f / Time.fixedDeltaTime) * UnityEngine.Random.RandomRange(4, 7));
					}
				}
			}
		}
	}
