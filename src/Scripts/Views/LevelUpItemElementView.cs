/*
 * Shows one level-up reward entry. After binding, Init copies the name, icons and quantity from
 * the view model, hides the quantity unless it is positive, and registers an info popup on the
 * first BoxCollider found among its children. Item data is used if there is an item icon, and a
 * structure description otherwise. Start pops the entry in with a bounce, delayed according to its
 * GameObject name.
 */
using UnityEngine;
using System;
using DG.Tweening;
using BrineTor.ViewModels;
using BrineTor.Models;
using BrineTor.Models.DB;
using Cirrious.MvvmCross.Binding.BindingContext;
using System.ComponentModel;

public class LevelUpItemElementView : BaseElementView {
	public UILabel ItemNameLabel;
	public UILabel Quantity;
	public UISprite ItemIcon;
	public UISprite StructureIcon;
	public new LevelUpItemElementViewModel ViewModel {
		get{ return (LevelUpItemElementViewModel)base.ViewModel;}
		set{ base.ViewModel = value;}
	}


	protected override void Awake() {
		base.Awake();
		this.DelayBind(() => {
			var set = this.CreateBindingSet<LevelUpItemElementView, LevelUpItemElementViewModel>();
			// The binding set binds nothing, so Init fills the widgets once, directly from the
			// view model.
			set.Apply();
			Init();
		});
	}

	void Init(object sender = null, PropertyChangedEventArgs e = null) {
		ItemNameLabel.text = ViewModel.IconName;
		ItemIcon.spriteName = ViewModel.ItemIcon;
		StructureIcon.spriteName = ViewModel.StructureIcon;
		Quantity.text = ViewModel.Quantity.ToString();
		Quantity.gameObject.SetActive(ViewModel.Quantity > 0);

		// An item icon takes priority over a structure icon. If both are None, no popup is
		// registered.
		if(ViewModel.ItemIcon != Item_Atlas.None) {
			var dbItem = ViewModel.UserDataService.GetItemByIconName(ViewModel.IconName);
			var userItemObject = ViewModel.UserDataService.GetUserItemObject(dbItem.ItemId);
			ItemInfoBehaviour.Register(gameObject.GetComponentsInChildren<BoxCollider>(true)[0].gameObject,
			                           userItemObject.ItemType,
			                           string.Empty,
			                           userItemObject.StructureIconPath == null ? string.Empty : userItemObject.StructureIconName,
			                           false);
		} else if(ViewModel.StructureIcon != Structure_Atlas.None) {
			ItemInfoBehaviour.Register(gameObject.GetComponentsInChildren<BoxCollider>(true)[0].gameObject,
			                           ViewModel.UserDataService.GetStructure(ViewModel.IconName).Description,
			                           string.Empty,
			                           string.Empty,
			                           Vector2.zero,
			                           false);
		}
	}

	protected override void OnEnable () {
		base.OnEnable();
	}

	protected override void Start () {
		base.Start();
		// The name must parse as an integer or this throws FormatException. For the name "2", the
		// delay is 2.3 + 2 × 0.25 = 2.8 s before the 0.5 s bounce to full scale.
		var num = Int32.Parse(gameObject.name);
		transform.localScale = Vector3.zero;
		transform.DOScale(Vector3.one, 0.5f).SetDelay(2.3f + num * 0.25f).SetEase(Ease.OutBounce);
	}
}
