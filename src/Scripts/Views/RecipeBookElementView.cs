/*
 * Recipe book entry for a special wine: it shows the wine's name, its icon or an unknown icon, a
 * gem claim button and one slot per material. Once the view model is set, Awake binds the claim
 * button, watches RewardGemEffect and paints the entry once. Slots that get a press handler in
 * OnSpecialWineObjectChanged lose it in OnDestroy, which picks the same slots by the same test.
 */
using System.ComponentModel;
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using DG.Tweening;

public class RecipeBookElementView : BaseElementView
{
	public UILabel ItemNameLabel;
	public UILabel ClaimCurrency;
	public UISprite ItemIcon;
	public UISprite UnknowIcon;

	public UIButton ClaimButton;

	public new RecipeBookElementViewModel ViewModel
	{
		get 
		{
			return (RecipeBookElementViewModel)base.ViewModel; 
		}
		set { base.ViewModel = value; }
	} 

	protected override void Awake()
	{
		base.Awake ();
		this.DelayBind(() => {
			var bindSet = this.CreateBindingSet<RecipeBookElementView, RecipeBookElementViewModel>();

			bindSet.Bind (ClaimButton).To (vm => vm.ClaimClickedCommand);

			bindSet.Apply ();

			// AddDisposable ties the weak subscription to this view; GetItemMaterialCommand runs
			// before the first paint, which reads MaterialList and SpecialWineObject.
			AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.RewardGemEffect, OnRewardGemEffectChanged));
			ViewModel.GetItemMaterialCommand.Execute (null);

			OnSpecialWineObjectChanged ();
		}); 
	}

	void OnRewardGemEffectChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		// Plays the earn effect rising from the claim button with the new RewardGemEffect value,
		// then hides the button.
		ViewModel.InteractEffect.EarnEffect (ClaimButton.transform, Vector3.up, "EarnEffect", ViewModel.RewardGemEffect);  
		ClaimButton.gameObject.SetActive (false);  
	}

	protected override void OnDestroy()
	{ 
		var inners = GetComponentsInChildren<InnerElementView> ();
		for (int i = 0; i < inners.Length; i++) 
		{  
			// Slots past the end of MaterialList never got a handler; with 5 slots and 3
			// materials, indices 3 and 4 are skipped.
			if (i > ViewModel.MaterialList.Count-1)
				continue;

			if (ViewModel.SpecialWineObject.IsCrafted || (!ViewModel.SpecialWineObject.IsCrafted && !ViewModel.MaterialList[i].IsHidden) || ViewModel.MaterialList[i].IsSpecialItem)
				UIEventListener.Get(inners[i].gameObject).onPress -= OnItemPress;
		} 
		base.OnDestroy ();
	}

	private void OnSpecialWineObjectChanged()
	{  
		ItemNameLabel.text = ViewModel.SpecialWineObject.SpecialWineItem.ItemName;
		var inners = GetComponentsInChildren<InnerElementView> ();

		// A reward of 0 or less hides the button; a reward of 12 shows it with the text "12".
		if (ViewModel.SpecialWineObject.RewardGem <= 0)
		{
			ClaimButton.gameObject.SetActive (false);
		}else
		{
			ClaimButton.gameObject.SetActive (true);
			ClaimCurrency.text = ViewModel.SpecialWineObject.RewardGem.ToString();
		} 

		if (ViewModel.SpecialWineObject.IsCrafted)
		{
			NGUITools.SetActive (ItemIcon.gameObject, true);
			NGUITools.SetActive (UnknowIcon.gameObject, false);
			ItemIcon.spriteName = ViewModel.SpecialWineObject.SpecialWineItem.IconName;
		}else
		{
			NGUITools.SetActive (ItemIcon.gameObject, false);
			NGUITools.SetActive (UnknowIcon.gameObject, true);
		}

		for (int i = 0; i < inners.Length; i++) 
		{ 
			// Each slot is reset first, so slots without a material stay blank.
			inners [i].UnknownIcon.spriteName = Item_Atlas.None;
			inners [i].ItemIcon.spriteName = Item_Atlas.None;
			inners [i].Effect.gameObject.SetActive (false);

			if (i > ViewModel.MaterialList.Count-1)
				continue;
			
			// A material is revealed when the wine is crafted, when the material is not hidden, or
			// when it is a special item; every other slot gets an ink sprite.
			if (ViewModel.SpecialWineObject.IsCrafted || (!ViewModel.SpecialWineObject.IsCrafted && !ViewModel.MaterialList[i].IsHidden) || ViewModel.MaterialList[i].IsSpecialItem)
			{
				inners [i].ItemIcon.spriteName = ViewModel.MaterialList [i].RequireItemObject.IconName;
				UIEventListener.Get(inners[i].gameObject).onPress += OnItemPress; // 添加长按事件方法
				// Expansion and unique_guest items get the train-and-guest text and no structure
				// icon.
				var isExpansion = ViewModel.MaterialList [i].RequireItemObject.ItemType == "expansion" || ViewModel.MaterialList [i].RequireItemObject.ItemType == "unique_guest" ;
				inners[i].InformationLabel.text = !isExpansion ? "Get From" : "Brought by Train and Guest";
				inners[i].CharacterIcon.spriteName = !isExpansion ? ViewModel.MaterialList [i].RequireItemObject.StructureIconName:UI_Atlas.None;
			}else
			{
				var unknownAtlas = new string[]{UI_Atlas.Ink1, UI_Atlas.Ink3, UI_Atlas.Ink3};
				inners[i].UnknownIcon.spriteName = unknownAtlas[NGUITools.RandomRange(0, 2)];
			} 
		}  
	}

	private void OnItemPress(GameObject go, bool isPressed)
	{
		Debug.Log (isPressed);
		var materail = go.GetComponent<InnerElementView> ();  
		// Stops any running effect tween without completing it, so a quick press and release
		// starts from a known state; a press grows the effect from 0 to 1 over 0.5 s, and a
		// release shrinks it from 1 to 0 and hides it when done.
		materail.Effect.DOKill(false);

		if (isPressed)
			materail.Effect.gameObject.SetActive (true);  

		materail.Effect.localScale = isPressed ? Vector3.zero : Vector3.one;

		float scale = isPressed ? 1 : 0;

		materail.Effect.DOScale (scale, 0.5f).OnComplete (() => 
			{
				if (!isPressed)
					materail.Effect.gameObject.SetActive (false);
			}).SetId(materail.Effect);
	}
}
