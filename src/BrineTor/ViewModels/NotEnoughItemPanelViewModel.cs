/*
 * Lists the items that are short for an action and lets the player buy each one with gems. Init
 * keeps one element per requirement whose owned quantity is below the required quantity. Clicking
 * an element runs BuyAction, which checks gems, logs the purchase, marks the element bought and
 * buys the item through UserDataService. OnCloseCallBack receives false after partial purchases
 * and, on close, whether every item was bought.
 */
using System;
using Cirrious.MvvmCross.ViewModels;

using System.Collections.Generic;
using BrineTor.Models;
using System.Collections.ObjectModel;
using BrineTor.Services;
using System.Linq;
using BrineTor.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Constants;
using EvdaFen.Threading;

namespace BrineTor.ViewModels{
	public class NotEnoughItemPanelViewModel : BaseViewModel , IModalViewModel
	{
		/// <summary>
		/// May be null. It is cleared after DoClose reports to it.
		/// </summary>
		Action<bool> OnCloseCallBack;

		ObservableCollection<NotEnoughItemElementViewModel> _NotEnoughItemList = null;
		public ObservableCollection<NotEnoughItemElementViewModel> NotEnoughItemList{
			get{ return _NotEnoughItemList;}
			set { 
				_NotEnoughItemList = value; 
				RaisePropertyChanged<ObservableCollection<NotEnoughItemElementViewModel>>(() => this.NotEnoughItemList);
			}
		}

		bool _ShowCloseButton;
		public bool ShowCloseButton{
			get { return _ShowCloseButton; }
			set { _ShowCloseButton = value; RaisePropertyChanged<bool>(() => ShowCloseButton); }
		}

		public string ObjectName{ get; set; }

		public void BuyItemClick(BaseItemElementViewModel vm){
			NotEnoughItemElementViewModel itemVM = (NotEnoughItemElementViewModel)vm;
			if (!BuyAction (itemVM))
				HUDViewModel.ActionFailReasonHandle (ActionFailReason.NotEnoughGem, null, 0, 0, itemVM.Cost, null, string.Empty, null);
		}

		bool BuyAction(NotEnoughItemElementViewModel itemVM){
			if (UserDataService.CanSpendGem (itemVM.Cost)) {
				var structureName = ObjectName;
				var structType = ObjectName;
				// An ObjectName of the form type@name is split, so "farm@Mill" gives structType
				// farm and structureName Mill. Without @, both keep the whole ObjectName. The
				// transaction id uses the name and the spend reason uses the type.
				if (ObjectName.Contains ("@")) {
					string[] obj = ObjectName.Split ('@');
					structType = obj [0];
					structureName = obj [1];
				}

				var transaction_id = string.Format ("buy_{0}_for_{1}", itemVM.UserItemObject.ItemName, structureName);
				StatisticsService.LogIapActionSequence ("gem", 0, transaction_id, itemVM.Cost, string.Empty, itemVM.UserItemObject.ItemName, ObjectName);
				var gem_spend_reason = string.Format ("buy_{0}_for_{1}", itemVM.UserItemObject.ItemName, structType);
				StatisticsService.LogUserSpendCurrency ("gem", true, "buy_item", structType, gem_spend_reason, itemVM.Cost, string.Empty);

				// Attached before IsItemBought flips. When it runs, it closes the panel if every
				// item is bought, otherwise it reports false to OnCloseCallBack, and in both cases
				// it then calls UpdateGemInstantBuyResource.
				itemVM.OnTickAnimationCompleted = () => {
					if (IsAllItemBought ())
						DoClose ();
					else {
						if(OnCloseCallBack != null)
							OnCloseCallBack(false);
					}
					UserDataService.UpdateGemInstantBuyResource ();
				};

				itemVM.IsItemBought =true;
				UserDataService.BuyItemWithGem (itemVM.UserItemObject.ItemId, itemVM.Quantity);

				// The close button hides as soon as the last item is bought.
				if (IsAllItemBought ()) {
					ShowCloseButton = false;
				}

				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Returns true for an empty list.
		/// </summary>
		bool IsAllItemBought(){
			foreach (NotEnoughItemElementViewModel vm in NotEnoughItemList) {
				if (!vm.IsItemBought)
					return false;
			}
			return true;
		}

		public void Init(List<ItemRequirementObject> ItemRequirementObjectList, Action<bool> callBack = null, string objectName="")
		{
			OnCloseCallBack = callBack;

			var list = new ObservableCollection<NotEnoughItemElementViewModel>();
			foreach (ItemRequirementObject itemRequirementObject in ItemRequirementObjectList) {
				// Only shortfalls become entries, sized to the missing amount: requiring 5 with 2
				// owned gives Quantity 3.
				if (itemRequirementObject.UserItemObject.Quantity < itemRequirementObject.RequireQuantity) {
					list.Add (CreateViewModel (itemRequirementObject.UserItemObject, itemRequirementObject.RequireQuantity - itemRequirementObject.UserItemObject.Quantity));
				}
			}
			NotEnoughItemList = list;
			ObjectName = objectName;
		}

		NotEnoughItemElementViewModel CreateViewModel(UserItemObject userItemObject, int quantity = 1){
			var vm = new NotEnoughItemElementViewModel ();
			vm.UserItemObject = userItemObject;
			vm.Quantity = quantity;
			// Cost is BuyGem times the missing quantity, cast to int. For example, BuyGem 4 and
			// quantity 3 cost 12.
			vm.Cost = (int)(userItemObject.BuyGem * quantity);

			if (userItemObject.ItemType == "expansion") {
				vm.InfoText = "Brought by Train and Guest";
				vm.ItemRequirementStructureIcon = UI_Atlas.None;
			} else {
				vm.InfoText = "Get From";
				vm.ItemRequirementStructureIcon = userItemObject.StructureIconName;
			}
			vm.OnClickDelegate = BuyItemClick;
			return vm;
		}

		protected override bool DoClose()
		{
			bool result = base.DoClose ();

			// The callback runs later on the main thread with the bought state at that moment. It
			// is then cleared, so this path calls it at most once.
			UIThreadDispatcher.Instance.EnqueueOnMainThread( delegate() {
				if(OnCloseCallBack != null)
				{
					OnCloseCallBack(IsAllItemBought());
					OnCloseCallBack = null;
				}
			});
			return true;
		}
	}
}
