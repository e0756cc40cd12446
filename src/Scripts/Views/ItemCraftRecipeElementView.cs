/*
 * Displays one craft recipe: the item icon and craft time are bound, while the quantity, the
 * requirement grid and a background toggle are redrawn by hand whenever the item, its quantity or
 * the display type changes. Awake defers Bind until a view model exists, and Bind hooks the change
 * handlers and then runs each one once. Press and drag handlers forward to view-model commands and
 * use DOTween to fade and scale a material panel and an arrow panel. Animal-type structures take a
 * separate path: they register an info popup and skip the material-panel animations. The display
 * type decides whether drag handlers are attached, whether the icon is greyed, or whether the
 * whole element is hidden.
 */
using UnityEngine;
using System;
using Cirrious.MvvmCross.Binding.BindingContext;
using BrineTor.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Models;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.CrossCore.Converters;
using static Converters;
using DG.Tweening;

public class ItemCraftRecipeElementView : BaseItemElementView {
	public UISprite DragItemIcon;
	public GameObject Item;
	public UIWidget MaterialPanel;
	public UIGrid MaterialGrid;
	public UILabel MaterialInfoLabel;
	public UIPanel ArrowPanel;
	public Transform ArrowContainer;
	public UILabel RemainTimeLabel;
	/// <summary>
	/// The cast throws InvalidCastException if the base view model is of another type.
	/// </summary>
	public new ItemCraftRecipeElementViewModel ViewModel {
		get{ return (ItemCraftRecipeElementViewModel)base.ViewModel;}
		set{ base.ViewModel = value;}
	}

	protected override void Awake() {
		base.Awake();
		// DelayBind holds Bind back until a view model is set, because Bind dereferences ViewModel
		// at once.
		this.DelayBind(Bind);
	}

	protected override void OnDestroy() {
		if(Item != null) {
			DragArrowBehaviour.Resign(Item.gameObject);
		}
		// The info popup is registered only for animal types in Bind, so it is unregistered under
		// the same condition.
		if(ViewModel != null && ViewModel.ParentViewModel.UserStructureObject.IsAnimalType) {
			ItemInfoBehaviour.Resign(Item.gameObject);
		}
		base.OnDestroy();
	}


	/// <summary>
	/// Holds the live Quantity subscription on the current item so that it can be dropped when the
	/// item is replaced, and the old item's quantity changes stop calling back.
	/// </summary>
	IDisposable _Disposable;

	void Bind() {
		var set = this.CreateBindingSet<ItemCraftRecipeElementView, ItemCraftRecipeElementViewModel>();
		set.Bind(ItemIcon).To(vm => vm.UserItemObject.IconName);
		set.Bind(RemainTimeLabel).To(vm => vm.ItemCraftRecipeObject.CraftPeriod).WithConversion(Converters.TimerText);
		set.Apply();
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserItemObject, (s, e) => OnItemObjectChanged()));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ItemCraftDisplayType, (s, e) => OnItemCraftDisplayTypeChanged()));
		_Disposable = ViewModel.UserItemObject.WeakSubscribe(() => ViewModel.UserItemObject.Quantity, (s, e) => OnItemObjectChanged());
		AddDisposable(_Disposable);
		// Running both handlers once draws the initial state before any change arrives.
		OnItemObjectChanged();
		OnItemCraftDisplayTypeChanged();

		// Both panels start invisible and are faded in by press or drag.
		MaterialPanel.alpha = 0;
		ArrowPanel.alpha = 0;

		ItemBackgroundToggle.gameObject.SetActive(ViewModel.ParentViewModel.UserStructureObject.IsAnimalType);
		
		UIEventListener.Get(Item.gameObject).onPress += OnPress;

		if(ViewModel.ParentViewModel.UserStructureObject.IsAnimalType) {
			ItemInfoBehaviour.Register(Item.gameObject,
			                           "Craft From",
                                       ViewModel.ItemCraftRecipeObject.CraftPeriod.ToString(),
			                           ViewModel.RequirementStructureIcon,
			                           false);
		}
	}

	public UISprite RequirementStructureIcon;

	void OnItemCraftDisplayTypeChanged() {
		// Grey and Disable do not remove drag handlers that were attached by an earlier switch to
		// Normal.
		switch(ViewModel.ItemCraftDisplayType) {
		case ItemCraftDisplayType.Normal:
			if(ViewModel.ParentViewModel.UserStructureObject.IsAnimalType) {
				IsOverrideInfoBehavior = false;
			} else {
				IsOverrideInfoBehavior = true;
			}

			// Removing before adding keeps a repeated switch to Normal from attaching each handler
			// twice. Removing a handler that is not attached has no effect.
			UIEventListener.Get(Item.gameObject).onDragStart -= OnDragStart;
			UIEventListener.Get(Item.gameObject).onDragEnd -= OnDragEnd;
			UIEventListener.Get(Item.gameObject).onDrag -= OnDrag;
			UIEventListener.Get(Item.gameObject).onDragStart += OnDragStart;
			UIEventListener.Get(Item.gameObject).onDragEnd += OnDragEnd;
			UIEventListener.Get(Item.gameObject).onDrag += OnDrag;
			break;
		case ItemCraftDisplayType.Grey:
			// Dims both icons to 30% brightness and turns off the drag component.
			ItemIcon.color = DragItemIcon.color = new Color(0.3f, 0.3f, 0.3f);
			Item.GetComponent<ItemElementDragDropItem>().enabled = false;
			break;
		case ItemCraftDisplayType.Disable:
			gameObject.SetActive(false);
			Item.GetComponent<ItemElementDragDropItem>().enabled = false;
			break;
		}
	}

	public UIToggle ItemBackgroundToggle;

	void OnItemObjectChanged() {
		// With no item, the quantity subscription is dropped and the labels keep their old text.
		if(ViewModel.UserItemObject == null) {
			if(_Disposable != null) {
				RemoveDisposable(_Disposable);
				_Disposable = null;
			}
			return;
		}
		ItemQuantityLabel.text = ViewModel.UserItemObject.Quantity.ToString();
		//check requirement
		ItemIcon.spriteName = DragItemIcon.spriteName = 
			ViewModel.ParentViewModel.UserStructureObject.IsAnimalType ?
			ViewModel.UserDataService.GetItemRequirementList("craft", ViewModel.ItemCraftRecipeObject.ItemCraftRecipeId, 0)[0].UserItemObject.IconName :
			ViewModel.UserItemObject.IconName;
		MaterialInfoLabel.text = ViewModel.UserItemObject.ItemName;

		int i = 0;
		//show all of requirement, hide all invalid requirement
		ItemBackgroundToggle.Set(true);
		foreach (Transform elementTransform in MaterialGrid.transform) {
			// Grid children beyond the requirement count are hidden. With 4 children and 2
			// requirements, children 0 and 1 are filled and 2 and 3 are hidden. The first sprite
			// and first label of each child, inactive ones included, receive the icon and the
			// "have/need" text.
			if(i <= ViewModel.ItemRequirementObjectList.Count - 1) {
				elementTransform.gameObject.SetActive(true);
				elementTransform.GetComponentsInChildren<UISprite>(true)[0].spriteName = ViewModel.ItemRequirementObjectList[i].UserItemObject.IconPath;
				var label = elementTransform.GetComponentsInChildren<UILabel>(true)[0];
				label.text = string.Format("{0}/{1}", 
				                           ViewModel.ItemRequirementObjectList[i].UserItemObject.Quantity.ToString(), 
				                           ViewModel.ItemRequirementObjectList[i].RequireQuantity.ToString());
				Converters.LabelColor.Convert(label, null, null, null);
				if(ViewModel.ItemRequirementObjectList[i].UserItemObject.Quantity < ViewModel.ItemRequirementObjectList[i].RequireQuantity) {
					ItemBackgroundToggle.Set(false);
				}
			} else {
				elementTransform.gameObject.SetActive(false);
			}
			i++;
		}
		// Resubscribes on the current item, replacing the previous subscription. This also runs
		// when the quantity callback itself fires.
		if(_Disposable != null) {
			RemoveDisposable(_Disposable);
		}
		_Disposable = ViewModel.UserItemObject.WeakSubscribe(() => ViewModel.UserItemObject.Quantity, (s, e) => OnItemObjectChanged());
		AddDisposable(_Disposable);
	}



	void OnPress(GameObject gameobject, bool isPressed) {
		// Normal items animate locally with no release delay. Other display types only pass the
		// press state to PressCommand.
		if((int)ViewModel.ItemCraftDisplayType == (int)ItemCraftDisplayType.Normal) {
			OnPressShowAndDisableAfterFewSecond(gameobject, isPressed, 0);
		} else {
			ViewModel.PressCommand.Execute(isPressed);
		}
		//disable other's ArrowContainer
		foreach (var obj in GameObject.FindGameObjectsWithTag("ArrowContainer")) {
			obj.transform.localScale = (isPressed == false) ? new Vector3(1, 1, 1) : new Vector3(0, 0, 0);
		}
	}

	/// <summary>
	/// On press, the icon grows to 1.3 over 0.5 s, and the material panel fades in over 0.8 s and
	/// scales to 1 over 0.3 s. On release, the arrow panel fades out over 0.8 s; after sec seconds
	/// the material panel grows to 2 and fades out over 0.3 s. Existing tweens keyed to the panels
	/// are killed first so that they do not fight the new ones.
	/// </summary>
	void OnPressShowAndDisableAfterFewSecond(GameObject gameObject, bool isPressed, float sec = 1) {
		if(ViewModel.ParentViewModel.UserStructureObject.IsAnimalType) return;
		DragItemIcon.transform.DOScale(isPressed ? 1.3f : 1f, 0.5f);
		
		DOTween.Kill(ArrowPanel, false);
		if(isPressed) {
			DOTween.Kill(MaterialPanel, false);
			Sequence seq = DOTween.Sequence();
			seq.Insert(0, DOTween.To(()=>{return MaterialPanel.alpha;}, x=>{MaterialPanel.alpha = x;}, 1, 0.8f));
			seq.Insert(0, MaterialPanel.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutQuad));
			seq.SetId(MaterialPanel).Play();
		} else {
			DOTween.Kill(MaterialPanel, false);
			DOTween.To(()=>{return ArrowPanel.alpha;}, x=>{ArrowPanel.alpha = x;}, 0, 0.8f);
			Sequence seq = DOTween.Sequence();
			seq.Insert(sec, MaterialPanel.transform.DOScale(new Vector3(2f, 2f, 1f), 0.3f).SetEase(Ease.OutQuad));

			seq.Insert(sec, DOTween.To(()=>{return MaterialPanel.alpha;}, x=>{MaterialPanel.alpha = x;}, 0, 0.3f));
			seq.SetId(MaterialPanel).Play();	
		}
	}

	/// <summary>
	/// Starting a drag hides the arrow panel at once and half-fades the icon. Non-animal types then
	/// show the material panel over 0.3 s.
	/// </summary>
	void OnDragStart(GameObject gameObject) {
		ViewModel.DragStartCommand.Execute(null);

		DOTween.Kill(ArrowPanel, false);
		DOTween.Kill(MaterialPanel, false);

		ArrowPanel.alpha = 0;
		ItemIcon.alpha = 0.5f;

		if(ViewModel.ParentViewModel.UserStructureObject.IsAnimalType) return;

		Sequence seq = DOTween.Sequence();
		seq.Insert(0, MaterialPanel.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutQuad));
		seq.Insert(0, DOTween.To(()=>{return MaterialPanel.alpha;}, x=>{MaterialPanel.alpha = x;}, 1, 0.3f).SetId(MaterialPanel));
		seq.SetId(MaterialPanel).Play();
	}

	public void SetDragEnd() {

	}

	void OnDragEnd(GameObject gameObject) {
		SetOnDragEnd(gameObject, false);
	}

	/// <summary>
	/// Restores the icon and slides Item back to its local origin over 0.3 s. For non-animal types,
	/// the material panel grows to 2 and fades out over the same time.
	/// </summary>
	void SetOnDragEnd(GameObject gameObject, bool now = false) {
		ViewModel.DragEndCommand.Execute(null);

		ItemIcon.alpha = 1;

		Item.transform.DOLocalMove(Vector3.zero, 0.3f).SetEase(Ease.OutQuad);
		
		DOTween.Kill(MaterialPanel, false);

		if(ViewModel.ParentViewModel.UserStructureObject.IsAnimalType) return;
		MaterialPanel.transform.DOScale(new Vector3(2f, 2f, 1f), 0.3f).SetEase(Ease.OutQuad);

		DOTween.To(()=>{return MaterialPanel.alpha;}, x=>{MaterialPanel.alpha = x;}, 0, 0.3f).SetId(MaterialPanel);
	}

	void OnDrag(GameObject gameObject, Vector2 delta) {
		UIController.Instance.SetBoundObjectRotation(MaterialPanel.transform, Background.transform, Background.transform, new Vector2(50, 5));
	}
}
