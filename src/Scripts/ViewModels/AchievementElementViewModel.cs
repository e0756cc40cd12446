/*
 * Wraps one user achievement for display in a list and lets the view collect its reward. The
 * collect command does something only once a handler has been attached through OnCollectDelegate.
 * It then marks the element collected and calls that handler with the element itself, so the
 * handler can read the achievement. Each setter raises a change notification so bound views
 * refresh.
 */
using Cirrious.MvvmCross;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using BrineTor.ViewModels;
using System.Windows.Input;

public class AchievementElementViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by the owning panel; while it is null the collect command does nothing.
        /// </summary>
        public OnClickDelegate OnCollectDelegate;
        private UserAchievementObject _UserAchievementObject;
        private bool _IsCollected = false;
        private bool _IsUpdate = false;

        private ICommand _CollectCommand;
        
        public AchievementElementViewModel()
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

        public bool IsCollected
        {
            set
            {
                _IsCollected = value;
                RaisePropertyChanged(() => IsCollected);

            }
            get { return _IsCollected; }
        }

        public bool IsUpdate
        {
            set
            {
                _IsUpdate = value;
                RaisePropertyChanged(() => IsUpdate);

            }
            get { return _IsUpdate; }
        }


        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance.
        /// </summary>
        public ICommand CollectCommand
        {
            get
            {
                return _CollectCommand
                    ?? (_CollectCommand = new MvxCommand(DoCollect));
            }
        }
        
        private void DoCollect()
        {
            if(OnCollectDelegate != null)
            {
                // Flagged before the handler is called, so the collected state is announced first.
                IsCollected = true;
                OnCollectDelegate(this);
            }
        }
        
        public void Init()
        {
            
        }
    }
