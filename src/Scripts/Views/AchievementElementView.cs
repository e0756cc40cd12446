/*
 * Displays one achievement row bound to an AchievementElementViewModel. Once a view model is
 * bound, the collect button is bound to the collect command. Changes to UserAchievementObject
 * redraw the row through Init, and changes to IsCollected play a gem reward effect. Init shows
 * either a collect toggle or four star icons, depending on progress and state.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Spine;
using System.ComponentModel;

public class AchievementElementView : BaseElementView
{
	public UIButton CollectButton;
	public UIGrid RewardGrid, StarGrid;

	public UIToggle CollectToggle;
	public UIToggle StarToggle;

	// Progress Bar
	public UISlider ProgressBar;

	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel ProgressLabel;

	public UISprite AchievementIcon;

	public InnerElementView GemRewardView;

    public AchievementElementView():
        base()
    {

    }

	public new AchievementElementViewModel ViewModel{
		get{return (AchievementElementViewModel)base.ViewModel;}
		set{base.ViewModel = value;}
	}

	protected override void Awake ()
	{
		base.Awake ();

		// DelayBind defers this block until a view model is set. Init runs once here, and the two
		// weak subscriptions call it again or play the effect on later changes.
		this.DelayBind(() => {
			var set = this.CreateBindingSet<AchievementElementView, AchievementElementViewModel>();

			set.Bind(CollectButton).To(vm => vm.CollectCommand);
			set.Apply();

			AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.UserAchievementObject, RefreshEvent));
			AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.IsCollected, ShowEffectEvent));
			
			Init();
		});
	}

	private void RefreshEvent(object s, PropertyChangedEventArgs e){
		RefreshUI ();
	}

	private void ShowEffectEvent(object s, PropertyChangedEventArgs e){
		ShowEffect ();
	}

	public void ShowEffect(){
		// The effect starts at the collect toggle's world position and shows the achievement's
		// GemReward count as gems.
		ViewModel.InteractEffect.UIEarnEffect(CollectToggle.transform.position, "gem", ViewModel.UserAchievementObject.GemReward);
	}

	public void RefreshUI(){
		Init ();
	}

	public void Init(){
		TitleLabel.text = ViewModel.UserAchievementObject.Name;
		DescriptionLabel.text = ViewModel.UserAchievementObject.Description;
		
		GemRewardView.InformationLabel.text = ViewModel.UserAchievementObject.GemReward.ToString();
		
		// Clamps progress to Amount. With CurrentProgress 12 and Amount 10, progress becomes 10,
		// the bar reads 1.0 and the label reads "10/10".
		float progress = ViewModel.UserAchievementObject.CurrentProgress <= ViewModel.UserAchievementObject.Amount ? ViewModel.UserAchievementObject.CurrentProgress : ViewModel.UserAchievementObject.Amount;
		
		ProgressBar.value = progress / (float)ViewModel.UserAchievementObject.Amount;
		ProgressLabel.text = string.Format ("{0}/{1}",progress.ToString ("0"),ViewModel.UserAchievementObject.Amount.ToString ());
		AchievementIcon.spriteName = ViewModel.UserAchievementObject.IconPath;
		// Check Reward or Progress Mode
		
		var spriteArray = StarGrid.GetComponentsInChildren<InnerElementView> (true);
		
		// Collect mode needs both a full bar and State exactly equal to "finished". The
		// non-short-circuit & evaluates both sides.
		bool checkCollect = ProgressBar.value >= 1.0f & string.Equals(ViewModel.UserAchievementObject.State, "finished");
		
		if (checkCollect) {		
			StarToggle.value = false;
			CollectToggle.value = true;
		} else {
			CollectToggle.value = false;
			StarToggle.value = true;
			// Reads four entries from spriteArray, which includes inactive children. Star i+1
			// shows empty when i+1 >= StarLevel unless State is "rewarded". With StarLevel 3,
			// stars 1 and 2 are full and stars 3 and 4 are empty. When rewarded, all four are
			// full.
			for (int i = 0;i < 4;i++)
			{
				if (i + 1 >= ViewModel.UserAchievementObject.StarLevel && !string.Equals (ViewModel.UserAchievementObject.State, "rewarded")) {
					spriteArray[i].ItemIcon.spriteName = Achievement_Atlas.Empty;
				} else {
					spriteArray[i].ItemIcon.spriteName = Achievement_Atlas.Full;
				}
			}
			// Asks the NGUI grid to lay out its children again after the icons change.
			StarGrid.repositionNow = true;
		}
	}
}
