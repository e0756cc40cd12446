/*
 * Shows a resource's popover: it binds the reward item icon name, then on each refresh picks which
 * of the item, gem and progress icons are visible. While the structure waits for a worker,
 * "prebuild" shows only progress. Other actions show the item icon when a resource item exists and
 * the gem icon when EarnGem is above 0. While action progress shows, "search" and "cooldown" show
 * those reward icons; any other action shows progress instead and pulses the action icon and
 * background.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;

public class ResourcePopoverView : StructurePopoverView {

	public UISprite ResourceItemIcon;
	public UISprite ResourceGemIcon;

	protected override void Awake()
	{
		base.Awake();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<ResourcePopoverView, ResourceViewModel>();
			set.Bind(ResourceItemIcon).To(vm => vm.ResourceItemObject.UserItemObject.IconName);		
			set.Apply();
		});
	}

	protected override void UpdatePopoverUI()
	{
		base.UpdatePopoverUI ();

		if (ViewModel.UserStructureObject.IsWaitingWorker)
		{
			// The reward icons are used for every waiting action except "prebuild".
			if (ViewModel.UserStructureObject.ActionType != "prebuild") 
			{
				this.ResourceItemIcon.gameObject.SetActive (!((ViewModel as ResourceViewModel).ResourceItemObject == null));
				this.ResourceGemIcon.gameObject.SetActive (ViewModel.UserStructureObject.EarnGem > 0);
				this.ProgressIcon.gameObject.SetActive (false);
			} else 
			{
				this.ResourceItemIcon.gameObject.SetActive (false);
				this.ResourceGemIcon.gameObject.SetActive (false);
				this.ProgressIcon.gameObject.SetActive (true);
			}

			// Both reward icons drop to 0.7 opacity when WorkerUserCharacterId is 0, whichever
			// icons were just activated.
			ResourceItemIcon.alpha = ViewModel.UserStructureObject.WorkerUserCharacterId != 0 ? 1f : 0.7f;
			ResourceGemIcon.alpha = ViewModel.UserStructureObject.WorkerUserCharacterId != 0 ? 1f : 0.7f;

		}
		else if(ViewModel.ShowActionProgress)
		{
			// showIconStatus is true only for "search" or "cooldown"; the progress icon takes its
			// opposite state.
			var showIconStatus = ViewModel.UserStructureObject.ActionType == "search" || 
								 ViewModel.UserStructureObject.ActionType == "cooldown";

			this.ResourceItemIcon.gameObject.SetActive (showIconStatus && (ViewModel as ResourceViewModel).ResourceItemObject != null);
			this.ResourceGemIcon.gameObject.SetActive (showIconStatus && ViewModel.UserStructureObject.EarnGem > 0);
			this.ProgressIcon.gameObject.SetActive (!showIconStatus);

			if (showIconStatus == false) 
			{
				if (this.ActionIcon != null && this.ActionBackground != null) 
				{					
					// Scales to 1.2 over 0.7 s, then back, repeating forever (loops -1, Yoyo).
					ActionBackground.transform.DOScale (1.2f, 0.7f).SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);

					ActionIcon.transform.DOScale (1.2f, 0.7f).SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);

				}
			}
		}
	}

}
