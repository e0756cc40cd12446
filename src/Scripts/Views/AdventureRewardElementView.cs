/*
 * Displays an adventure reward whose collect button is bound to CollectCommand. Init fills the
 * icon and quantity and starts a pulsing scale tween. When IsFinish changes, that tween is
 * stopped, the icon and label shrink to zero, and the view model plays an earn effect from this
 * view's position.
 */
using UnityEngine;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;

public class AdventureRewardElementView : BaseItemElementView
{
	public UIButton CollectButton;

	new public AdventureRewardElementViewModel ViewModel
	{
		get { return (AdventureRewardElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		this.DelayBind(() =>
		{
			this.CreateBindingSet<AdventureRewardElementView, AdventureRewardElementViewModel>().Bind(CollectButton).To(vm => vm.CollectCommand).Apply();

			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsFinish, (s, e) => OnIsFinishChanged()));

			Init();
		});
    }

	void OnIsFinishChanged()
	{
		// The tween is found by its id, which Init sets to this view, and it is stopped wherever
		// it is in its scale cycle.
		if (DOTween.IsTweening(this))
			DOTween.Kill(this);
        
        ItemIcon.transform.localScale = ItemQuantityLabel.transform.localScale = Vector3.zero;

        int re = ViewModel.UserAdventureSlotObject.RewardItemQuantity;

        ViewModel.InteractEffect.UIEarnItemEffect(gameObject.transform.position, ItemIcon.spriteName, re);
    }

	public void Init()
	{
		ItemIcon.spriteName = ViewModel.UserAdventureSlotObject.RewardItemObject.IconName;
		ItemQuantityLabel.text = ViewModel.UserAdventureSlotObject.RewardItemQuantity.ToString();

		// With a loop count of -1 and Yoyo, the scale goes 1 to 1.2 and back until the tween is
		// killed.
		transform.DOScale(1.2f, 1f).SetId(this).SetLoops(-1, LoopType.Yoyo).Play();
	}
}
