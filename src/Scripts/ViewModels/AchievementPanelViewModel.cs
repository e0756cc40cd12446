/*
 * Builds the achievement list for a panel and handles rewards when an element is collected. Init
 * turns each stored achievement into an element view model. While doing so it counts in
 * ScrollTarget how many entries come before the first finished one, then subscribes to achievement
 * updates and publishes the list. Collecting an element plays a sound, grants its gem reward,
 * passes the achievement back to the data service and logs the currency event. Update events
 * change the matching element's achievement in place rather than rebuilding the list.
 */
using Cirrious.MvvmCross;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;

public class AchievementPanelViewModel : BaseViewModel
{
        private ObservableCollection<AchievementElementViewModel> _AchievementList;
        
        /// <summary>
        /// Ends as the zero-based index of the first finished achievement, or as the list length
        /// when none is finished; for example two unfinished entries followed by a finished one
        /// give 2.
        /// </summary>
        private int _ScrollTarget = 0;
        
        public AchievementPanelViewModel()
            : base()
        {
        }

        public ObservableCollection<AchievementElementViewModel> AchievementList
        {
            set
            {
                _AchievementList = value;
                RaisePropertyChanged(() => AchievementList);

            }
            get { return _AchievementList; }
        }

        public int ScrollTarget
        {
            set
            {
                _ScrollTarget = value;
                RaisePropertyChanged(() => ScrollTarget);
            }
            get { return _ScrollTarget; }
        }

        public bool IsFoundTarget { get; set; }
        /// <summary>
        /// Attached as each element's OnCollectDelegate; the argument must be an
        /// AchievementElementViewModel or the cast throws.
        /// </summary>
        public void OnAchievementCollected(BaseViewModel vm)
        {
            UserDataService.PlayAudio("sfx_slot_reward_gem");
            AchievementElementViewModel achievementElementViewModel = (AchievementElementViewModel)vm;

            UserDataService.EarnGem(achievementElementViewModel.UserAchievementObject.GemReward);

            UserDataService.AfterCollectAchievementReward(achievementElementViewModel.UserAchievementObject);

            StatisticsService.LogUserSpendCurrency(
                "gem",
                false,
                "achievement_complete",
                "achievement",
                "achievement_" + achievementElementViewModel.UserAchievementObject.AchievementId + "_complete",
                achievementElementViewModel.UserAchievementObject.GemReward,
                string.Empty);
        }

        public void Init()
        {
            Publish(new RemovePreBuildStructureMessage(this));
            // Both are reset before the list is built, because CreateViewModel accumulates into
            // them on every call.
            ScrollTarget = 0;
            IsFoundTarget = false;

            var achievementList = new ObservableCollection<AchievementElementViewModel>(UserDataService.GetUserAchievementObjectList().Select(x=>CreateViewModel(x)));
            AddDisposable(UserDataService.AchievementUpdated.WeakSubscribe(OnAchievementUpdated));
            AchievementList = achievementList;
        }

        AchievementElementViewModel CreateViewModel(UserAchievementObject obj)
        {
            // The flag is set before the check below, so the finished entry itself is not counted,
            // and it stays true so no later entry advances ScrollTarget.
            if(obj.State == "finished")
            {
                IsFoundTarget = true;
            }
            if(!IsFoundTarget)
            {
                ScrollTarget += 1;
            }

            AchievementElementViewModel achievementElementViewModel = new AchievementElementViewModel();
            achievementElementViewModel.UserAchievementObject = obj;
            achievementElementViewModel.OnCollectDelegate = OnAchievementCollected;
            return achievementElementViewModel;
        }

        public void OnAchievementUpdated(object sender, AchievementUpdatedEventArgs e)
        {
            // Matches elements by UserAchievementId; events without IsUpdate are ignored. The
            // delegate is reattached so the refreshed element can still be collected.
            foreach(var achievement in AchievementList)
            {
                if(achievement.UserAchievementObject.UserAchievementId == e.UserAchievementObject.UserAchievementId)
                {
                    if(e.IsUpdate)
                    {
                        achievement.OnCollectDelegate = OnAchievementCollected;
                        achievement.UserAchievementObject = e.UpdatedUserAchievementObject;
                        achievement.IsUpdate = true;
                    }
                }
            }
        }
}
