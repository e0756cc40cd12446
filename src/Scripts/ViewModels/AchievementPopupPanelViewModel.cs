/*
 * Shows a single completed achievement in a popup and closes it when the okay command runs. Init
 * must be called with the achievement. It publishes a RemovePreBuildStructureMessage, stores the
 * achievement for binding and sends an AchievementComplete event to Google Analytics built from
 * its reference type and description.
 */
using Cirrious.MvvmCross;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using System.Windows.Input;

public class AchievementPopupPanelViewModel : BaseViewModel
    {
        private UserAchievementObject _UserAchievementObject;
        
        private ICommand _OkayClickCommand;
        
        public AchievementPopupPanelViewModel()
            : base()
        {
        }

        public UserAchievementObject UserAchievementObject
        {
            set
            {
                _UserAchievementObject = value;
                RaisePropertyChanged(() => UserAchievementObject);

            }
            get { return _UserAchievementObject; }
        }
        
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand OkayClickCommand
        {
            get
            {
                return _OkayClickCommand
                    ?? (_OkayClickCommand = new MvxCommand(DoOkayClick));
            }
        }
        
        private void DoOkayClick()
        {
            DoClose();
        }
        
        public void Init(UserAchievementObject userAchievementObject)
        {
            Publish(new RemovePreBuildStructureMessage(this));
            UserAchievementObject = userAchievementObject;
            // Reads the property that was just assigned, so a null argument makes this call throw.
            UserDataService.GoogleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("AchievementComplete")
                .SetEventAction(UserAchievementObject.ReferenceType)
                .SetEventLabel(UserAchievementObject.Description)
                .SetEventValue(1)
                .SetCustomMetric(2, "100"));
        }
    }
